/*
 * Holds three string values and one DateTime, with no logic or validation.
 */
using System;

namespace Ixnenex
{
    public class SegedpPGList
    {
        public string Adoszam { get; set; }
        public string APNumber { get; set; }
        public string ZarasSorszam { get; set; }
        /// <summary>
        /// Unassigned, this stays DateTime.MinValue, while the strings stay null.
        /// </summary>
        public DateTime MaxKelt { get; set; }
    }
}
