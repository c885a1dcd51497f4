/*
 * Entity class that data annotations map to a database table, with one row per file: the file's
 * and its parent's reference and volume serial numbers, plus its name, type and time values.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DataBaseHandler
{
    /// <summary>
    /// Stores rows in "FileInfoTable" instead of a table named after the class.
    /// </summary>
    [Table("FileInfoTable")]
    public class FileInfo : IEntityFileInfo
    {
        public uint Reason { get; set; }
        [Required]
        public ulong FileReferenceNumber { get; set; }
        [Required]
        public ulong VolumeSerialNumber { get; set; }
        [Required]
        public string FileName { get; set; }
        [Required]
        public ulong ParentFileReferenceNumber { get; set; }
        [Required]
        public ulong ParentVolumeSerialNumber { get; set; }
        [Required]
        public ulong Type { get; set; }
        [Required]
        public ulong CreationTime { get; set; }
        /// <summary>
        /// These two are not marked Required, but as non-nullable ulongs they still default to 0.
        /// </summary>
        public ulong LastWriteTime { get; set; }
        public ulong LastAccessTime { get; set; }
    }
}
