/// <summary>
/// Holds a string COM and an integer Num that starts at 0. Both setters pass the new value and a
/// backing field to NotifyPropertyExtensions.SetProperty, along with an action from
/// CreatePropertyChangedAction, so every write to these properties goes through that helper.
/// </summary>
public class PortEntry : NotifyingObject
{
    string com;
    public string COM { get => com;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        set
        {
            NotifyPropertyExtensions.SetProperty(this, ref com, value, CreatePropertyChangedAction());
        }
    }

    int
        num = 0;
    public int Num
    {
        get => num;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        set
        {
            NotifyPropertyExtensions.SetProperty(this, ref num, value, CreatePropertyChangedAction());
        }
    }
}
