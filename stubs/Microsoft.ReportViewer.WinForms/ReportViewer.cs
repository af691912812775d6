// Stand-in for Microsoft.ReportViewer.WinForms (namespace Microsoft.Reporting.WinForms), the
// report renderer control, which the package registry here does not serve. It reads the report
// definition's data sets and fields and shows, as plain text, the rows of the data sources handed
// to it under those names; it lays out none of the report's design.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    public class ReportDataSource
    {
        public ReportDataSource(string name, object dataSourceValue)
        {
            Name = name;
            Value = dataSourceValue;
        }

        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class LocalReport
    {
        // The resource is looked up in the program's own assembly.
        public string ReportEmbeddedResource { get; set; }
        public IList<ReportDataSource> DataSources { get; } = new List<ReportDataSource>();
    }

    public class ReportViewer : UserControl
    {
        private readonly TextBox oldal = new TextBox
        {
            Multiline = true, ReadOnly = true, WordWrap = false, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill
        };

        public ReportViewer()
        {
            Controls.Add(oldal);
        }

        public LocalReport LocalReport { get; } = new LocalReport();

        public void RefreshReport()
        {
            StringBuilder sb = new StringBuilder();
            Stream definicio = LocalReport.ReportEmbeddedResource == null ? null
                : Assembly.GetEntryAssembly()?.GetManifestResourceStream(LocalReport.ReportEmbeddedResource);
            if (definicio == null)
            {
                oldal.Text = "A jelentés definíciója nem található: " + LocalReport.ReportEmbeddedResource;
                return;
            }
            using (definicio)
            {
                foreach (XElement dataSet in XDocument.Load(definicio).Descendants().Where(x => x.Name.LocalName == "DataSet"))
                {
                    string nev = (string)dataSet.Attribute("Name");
                    List<string> mezok = dataSet.Descendants().Where(x => x.Name.LocalName == "DataField").Select(x => x.Value).ToList();
                    sb.AppendLine(nev);
                    if (LocalReport.DataSources.FirstOrDefault(d => d.Name == nev)?.Value is IEnumerable sorok)
                    {
                        foreach (object sor in sorok)
                        {
                            sb.AppendLine(string.Join(" | ", mezok.Select(m => sor.GetType().GetProperty(m)?.GetValue(sor))));
                        }
                    }
                    sb.AppendLine();
                }
            }
            oldal.Text = sb.ToString();
        }
    }
}
