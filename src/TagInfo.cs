/*
 * Entity for one tag, a name and a color, stored by TagInfoRepository in the table named here.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DataBaseHandler
{
    [Table("TagInfoTable")]
    public class TagInfo : IEntityTagInfo
    {
        [Required]
        public String TagName { get; set; }
        [Required]
        public String TagColor { get; set; }
    }
}
