/*
 * Repository contract for drive-info entities: create the table, add, delete, update, look up by
 * 64-bit volume serial number, and list all.
 */
using System;
using System.Collections.Generic;

namespace DataBaseHandler
{
    public interface IRepositoryDriveInfo<T> where T : IEntityDriveInfo
    {
        IEnumerable<T> List { get; }
        int CreateTable();
        int Add(T entity);
        int Delete(T entity);
        int Update(T entity);
        T FindById(UInt64 volumeSerialNumber);
        List<T> FindAll();
    }
}
