namespace Ixnenex
{
    /// <summary>
    /// One account number as a combo box item (DisplayMemberPath and SelectedValuePath "Fokszam").
    /// </summary>
    public class cc<T>
    {
        public cc(T fokszam)
        {
            Fokszam = fokszam;
        }

        public T Fokszam { get; set; }
    }
}
