using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.Reflection;
using System.Text;

namespace Ixnenex.Tests
{
    /// <summary>
    /// EF for the program's Context without a server (named in App.config): the provider version is
    /// given and no database is created or checked. EF lists every type of the program's assembly,
    /// so under Mono the windows' WPF base types are read from the reference assemblies in wpf/.
    /// </summary>
    public class KiszolgaloNelkul : DbConfiguration
    {
        public KiszolgaloNelkul()
        {
            SetManifestTokenResolver(new Token());
            SetDatabaseInitializer<Context>(null);
        }

        static readonly Dictionary<string, Assembly> Betoltott = new Dictionary<string, Assembly>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Indulas() => AppDomain.CurrentDomain.AssemblyResolve += WpfReferencia;

        static Assembly WpfReferencia(object sender, ResolveEventArgs e)
        {
            string nev = new AssemblyName(e.Name).Name.Replace("WindowsBasX", "WindowsBase");
            string fajl = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wpf", nev + ".dll");
            if (!File.Exists(fajl)) return null;
            lock (Betoltott)
            {
                if (Betoltott.TryGetValue(nev, out Assembly megvan)) return megvan;
                // Mono refuses an assembly marked ReferenceAssemblyAttribute, so one letter of that
                // name is changed; its own WindowsBase lacks types that WPF's use, so the reference
                // copy is taken under another name.
                byte[] tartalom = File.ReadAllBytes(fajl);
                Csere(tartalom, "ReferenceAssemblyAttribute", "XeferenceAssemblyAttribute");
                Csere(tartalom, "WindowsBase\0", "WindowsBasX\0");
                return Betoltott[nev] = Assembly.Load(tartalom);
            }
        }

        static void Csere(byte[] tartalom, string mit, string mire)
        {
            byte[] jel = Encoding.ASCII.GetBytes(mit);
            for (int i = 0; i + jel.Length <= tartalom.Length; i++)
            {
                int j = 0;
                while (j < jel.Length && tartalom[i + j] == jel[j]) j++;
                if (j == jel.Length) Encoding.ASCII.GetBytes(mire).CopyTo(tartalom, i);
            }
        }

        class Token : IManifestTokenResolver
        {
            public string ResolveManifestToken(DbConnection connection) => "2008";
        }
    }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute { }
}
