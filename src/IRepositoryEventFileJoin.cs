/*
 * Repository contract for event-file join entities: create the table, add, delete, list all, and
 * an Update that takes both the old entity and its replacement.
 */
using System.Collections.Generic;

namespace DataBaseHandler
{
    public interface IRepositoryEventFileJoin<T> where T : IEntityEventFileJoin
    {
        IEnumerable<T> List { get; }
        int CreateTable();
        int Add(T entity);
        int Delete(T entity);
        int Update(T entity, T newValueEntity);
        List<T> FindAll();
    }
}
