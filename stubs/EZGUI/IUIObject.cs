// Stand-in for the EZ GUI library: the interface of the controls and the value-changed delegate.

public delegate void EZValueChangedDelegate(IUIObject obj);

public interface IUIObject
{
	object Data { get; set; }	// anything the game attaches to the control (the sources put an int in it)
}
