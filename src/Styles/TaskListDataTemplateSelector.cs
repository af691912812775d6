/*
 * Picks the item template for a File_mentes from its DocType: the values 1 through 5 each map to
 * one of the five template properties, which are assigned from outside.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixnenex.Styles
{
    public class TaskListDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate FejlecTemplate { get; set; }
        public DataTemplate KerdesTemplate { get; set; }
        public DataTemplate IgennemTemplate { get; set; }
        public DataTemplate AthourTemplate { get; set; }
        public DataTemplate MIKerdesTemplate { get; set; }

        /// <summary>
        /// Any other DocType, an item that is not a File_mentes, or an unassigned template property
        /// yields null, which leaves WPF to its default presentation of the item.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is Model.File_mentes alapDoc) 
            {
                if (alapDoc.DocType == 1)
                {
                    return KerdesTemplate;
                }
                else if (alapDoc.DocType == 2)
                {
                    return IgennemTemplate;
                }
                else if (alapDoc.DocType == 3)
                {
                    return FejlecTemplate;
                }
                else if (alapDoc.DocType == 4)
                {
                    return AthourTemplate;
                }
                else if (alapDoc.DocType == 5)
                {
                    return MIKerdesTemplate;
                }
            }

            return null;
        }
    }
}
