namespace Ixnenex {
public partial class MainWindow : System.Windows.Window {
 public static bool BeolvSzamlakOpen, AtnevezesOpen, BeolvSzamlakLekOpen, BeolvSzamlakJelOpen;
 public System.Windows.Controls.Grid windowcontent; public System.Windows.Controls.Button CloseButton, Fopanel_kilepes;
 public void KurzorWait(){} public void KurzorNull(){} }
public class Lekerdezes_AfaBevallas { public static string elozo_ev_database; }
public class Beolvasas_Szamlakep : System.Windows.Window { public Beolvasas_Szamlakep(Context c, int i, string s){} }
}
