/*
 * Carries a document type number, a nullable flag and two text values together.
 */
namespace Ixnenex.View
{
    public class File_mentes_seged
    {
        public int DocType { get; set; }
        public bool? IgenValasz { get; set; }
        public string DataQuestion { get; set; }
        public string DataResponse { get; set; }
    }
}
