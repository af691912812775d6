/*
 * Maps each row of File_mell_mentes, which holds two binary payloads stored as varbinary(max), a
 * short extension, a path, a name and an optional date.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Core.Objects;
using System.Data.Common;

namespace Ixnenex.Model
{
    [Table("File_mell_mentes")]
    public class File_mell_mentes
    {
        /// <summary>
        /// Besides being the identity primary key that the database assigns, Id gets its own unique
        /// index.
        /// </summary>
        [Key]
        [Column(Order = 0), Index(IsUnique = true), DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        public byte[] Data_m { get; set; }
        public byte[] DataImage_m { get; set; }
        [StringLength(4)]
        public string Ext_m { get; set; }
        [StringLength(400)]
        public string Path_m { get; set; }
        [StringLength(250)]
        public string OriginalName_m { get; set; }
        public DateTime? Kelt { get; set; }
   
    }
}
