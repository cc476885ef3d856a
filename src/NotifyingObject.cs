/*
 * Base class for objects that raise PropertyChanged. Subclasses get a delegate to the raise method
 * from CreatePropertyChangedAction. Dispose forwards to DisposeCore, which throws unless
 * overridden.
 */
using System;
using System.ComponentModel;

public class NotifyingObject : INotifyPropertyChanged, IDisposable
{
	public event PropertyChangedEventHandler PropertyChanged;
	protected NotifyingObject()
	{
	}
	protected Action<PropertyChangedEventArgs> CreatePropertyChangedAction()
	{
		return new Action<PropertyChangedEventArgs>(this.OnPropertyChanged);
	}
	public void Dispose()
	{
		this.DisposeCore();
	}
	protected virtual void DisposeCore()
	{
		throw new NotImplementedException();
	}
	private void OnPropertyChanged(PropertyChangedEventArgs e)
	{
		// Copying to a local means a handler that unsubscribes between the check and the call
		// cannot cause a null invocation.
		PropertyChangedEventHandler propertyChangedEventHandler = this.PropertyChanged;
		if (propertyChangedEventHandler == null)
		{
			return;
		}
		propertyChangedEventHandler(this, e);
	}
}
