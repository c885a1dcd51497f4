/*
 * Repository contract for tags, implemented by TagInfoRepository, with lookup by tag name.
 */
using System;
using System.Collections.Generic;

namespace DataBaseHandler
{
    public interface IRepositoryTagInfo<T> where T : IEntityTagInfo
    {
        IEnumerable<T> List { get; }
        int CreateTable();
        int Add(T entity);
        int Delete(T entity);
        int Update(T entity);
        T FindById(String tagName);
        List<T> FindAll();
    }
}
