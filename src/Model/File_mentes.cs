/*
 * Maps each row of File_mentes, which stores binary Data and unlimited question and response text
 * next to path, name, extension and date columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Core.Objects;
using System.Data.Common;

namespace Ixnenex.Model
{
    [Table("File_mentes")]
    public class File_mentes
    {
       
        [Key]
        [Column(Order = 0), Index(IsUnique = true), DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        public int MunkaProgId { get; set; }
        public byte[] Data { get; set; }
        
        public string DataQuestion { get; set; }
        public string DataResponse { get; set; }
        /// <summary>
        /// DocType starts at 1 for objects built in code, so it saves 1 unless set, and loading a
        /// row replaces it with the stored value.
        /// </summary>
        public int DocType { get; set; } = 1;
        /// <summary>
        /// IgenValasz can be null, true or false, while MegjLatszik is always true or false.
        /// </summary>
        public bool? IgenValasz { get; set; }
        public bool MegjLatszik { get; set; } 
        [StringLength(4)]
        public string Type1 { get; set; }
        [StringLength(400)]
        public string Path { get; set; }
        [StringLength(100)]
        public string OriginalName { get; set; }
        [StringLength(4)]
        public string Ext { get; set; }
        public DateTime? Kelt { get; set; }      
      

    }
}
