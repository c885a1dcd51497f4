/*
 * Repository contract for file-info entities: create the table, add singly or in bulk, delete,
 * list, update fully or partly (FRN, name, time), and look up by reference number plus volume
 * serial.
 */
using System;
using System.Collections.Generic;

namespace DataBaseHandler
{
    public interface IRepositoryFileInfo<T> where T : IEntityFileInfo
    {
        IEnumerable<T> List { get; }
        int CreateTable();
        int Add(T entity);
        int AddBulk(List<T> entity);
        int Delete(T entity);
        int Update(T entity);
        int UpdateFRN(T entity);
        int UpdateFileName(T entity);
        int UpdateFileTime(T entity);
        T FindById(UInt64 fileReferenceNumber, UInt64 volumeSerialNumber);
        List<T> FindAll();
    }
}
