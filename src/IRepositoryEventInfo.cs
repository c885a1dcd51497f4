/*
 * Repository contract for event-info entities: create the table, add, delete, update, list all,
 * and look up by a string event id.
 */
using System;
using System.Collections.Generic;

namespace DataBaseHandler
{
    public interface IRepositoryEventInfo<T> where T : IEntityEventInfo
    {
        IEnumerable<T> List { get; }
        int CreateTable();
        int Add(T entity);
        int Delete(T entity);
        int Update(T entity);
        T FindById(String eventId);
        List<T> FindAll();
    }
}
