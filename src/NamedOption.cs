/// <summary>
/// Holds a display label and an integer value for one list entry; each setter hands the new value
/// and property name to SetProperty.
/// </summary>
internal class NamedOption : NotifyingObject
{
	private int _index;
	private string _name = "";

	public string Name
	{
		get
		{
			return _name;
		}
		set
		{
			NotifyPropertyExtensions.SetProperty(this, ref _name, value, CreatePropertyChangedAction(), nameof(Name));
		}
	}

	public int index
	{
		get
		{
			return _index;
		}
		set
		{
			NotifyPropertyExtensions.SetProperty(this, ref _index, value, CreatePropertyChangedAction(), nameof(index));
		}
	}
}
