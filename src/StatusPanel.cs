using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

public class StatusPanel : UserControl, IComponentConnector
{
    internal TextBlock StatusText;

    private bool _contentLoaded;

    public StatusPanel()
    {
        InitializeComponent();
    }

    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    [EditorBrowsable(EditorBrowsableState.Never)]
    void IComponentConnector.Connect(int connectionId, object target)
    {
        if (connectionId == 1)
        {
            this.StatusText = (TextBlock)target;
        }
        else
        {
            this._contentLoaded = true;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [DebuggerNonUserCode]
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public void InitializeComponent()
    {
        if (_contentLoaded)
        {
            return;
        }
        _contentLoaded = true;
        Uri resourceLocator = new Uri(Module.dq<string>(-135442625), UriKind.Relative);
        Application.LoadComponent(this, resourceLocator);
    }
}
