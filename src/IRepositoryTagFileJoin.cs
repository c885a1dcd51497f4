/*
 * Repository contract for tag-file links, implemented by TagFileJoinRepository; its Update takes
 * the old link and its replacement.
 */
using System.Collections.Generic;

namespace DataBaseHandler
{
    public interface IRepositoryTagFileJoin<T> where T : IEntityTagFileJoin
    {
        IEnumerable<T> List { get; }
        int CreateTable();
        int Add(T entity);
        int Delete(T entity);
        int Update(T entity, T newValueEntity);
        List<T> FindAll();
    }
}
