using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

public partial class StatusPanel : UserControl
{
    public StatusPanel()
    {
        InitializeComponent();
    }
}
