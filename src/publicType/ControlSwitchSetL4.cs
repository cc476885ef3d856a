/*
 * Defines three view-model data holders: a byte pair defaulting to 1 and 0, per-line display
 * settings, and a name with two lists. Every setter hands its backing field by ref, the new value
 * and the result of RaisePropertyChanged() to MutateVerbose from ViewModelBase.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;

using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace publicType
{
    public class ControlSwitchSetL4 : ViewModelBase
    {
        private byte _On = 1;
        /// <summary>
        /// NoInlining stops the JIT from inlining this setter, so it stays its own frame when
        /// RaisePropertyChanged() is evaluated inside it.
        /// </summary>
        public byte On { get => _On; [MethodImpl(MethodImplOptions.NoInlining)] set => this.MutateVerbose(ref _On, value, RaisePropertyChanged());  }

        /// <summary>
        /// Left at the byte default of 0, so a new instance holds On 1 and Off 0.
        /// </summary>
        private byte _Off;
        public byte Off { get => _Off; [MethodImpl(MethodImplOptions.NoInlining)] set => this.MutateVerbose(ref _Off, value, RaisePropertyChanged());  }

    }
    public class LineProperty : ViewModelBase
    {
        private bool _Defualt = true;
        public bool Defualt { get => _Defualt; [MethodImpl(MethodImplOptions.NoInlining)] set => this.MutateVerbose(ref _Defualt, value, RaisePropertyChanged());  }

        private int _Type;
        public int Type { get => _Type; [MethodImpl(MethodImplOptions.NoInlining)] set => this.MutateVerbose(ref _Type, value, RaisePropertyChanged());  }

        /// <summary>
        /// Red applies until Color is assigned.
        /// </summary>
        private System.Windows.Media.Color _Color = System.Windows.Media.Colors.Red;
        public System.Windows.Media.Color Color { get => _Color; [MethodImpl(MethodImplOptions.NoInlining)] set => this.MutateVerbose(ref _Color, value, RaisePropertyChanged());  }

        private int _Axis;
        public int Axis { get => _Axis; [MethodImpl(MethodImplOptions.NoInlining)] set => this.MutateVerbose(ref _Axis, value, RaisePropertyChanged());  }

    }
    public class NameAndCurveNameList : ViewModelBase
    {
        private string _Name = "";
        public string Name { get => _Name; [MethodImpl(MethodImplOptions.NoInlining)] set => this.MutateVerbose(ref _Name, value, RaisePropertyChanged());  }

        /// <summary>
        /// Starts empty rather than null; only assigning a new list passes through the setter,
        /// while Add on the existing list does not.
        /// </summary>
        private List<string> _FieldNameList = new List<string>();
        public List<string> FieldNameList { get => _FieldNameList; [MethodImpl(MethodImplOptions.NoInlining)] set => this.MutateVerbose(ref _FieldNameList, value, RaisePropertyChanged());  }

        /// <summary>
        /// No code here keeps this list's length matched to FieldNameList.
        /// </summary>
        private List<LineProperty> _PropertyList = new List<LineProperty>();
        public List<LineProperty> PropertyList { get => _PropertyList; [MethodImpl(MethodImplOptions.NoInlining)] set => this.MutateVerbose(ref _PropertyList, value, RaisePropertyChanged());  }

    }
}
