/*
 * Holds two settable strings, Megnevezes and Ertek, with no logic.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Ixnenex
{
    public class List_mItem
    {
        public String Megnevezes { get; set; }
        public String Ertek { get; set; }
    }
}
