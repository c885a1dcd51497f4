/*
 * Entity for one tag-to-file link, where a file is named by reference number and volume serial;
 * TagFileJoinRepository stores it in the table named here.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DataBaseHandler
{
    [Table("TagFileJoinTable")]
    public class TagFileJoin : IEntityTagFileJoin
    {
        [Required]
        public String TagName { get; set; }
        [Required]
        public UInt64 FileReferenceNumber { get; set; }
        [Required]
        public UInt64 VolumeSerialNumber { get; set; }
    }
}
