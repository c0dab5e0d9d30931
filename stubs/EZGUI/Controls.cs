// Stand-in for the EZ GUI library: the controls (button, state toggle, slider); nothing is rendered.
using UnityEngine;

public class AutoSpriteControlBase : SpriteRoot, IUIObject
{
	public string text = "";
	public bool controlIsEnabled = true;
	EZValueChangedDelegate changeDelegate;

	public object Data { get; set; }

	public string Text
	{
		get { return text; }
		set { text = value; }
	}

	// stand-in only: the delegate set, so that the host can find the control bound to a method
	public EZValueChangedDelegate ChangeDelegate
	{
		get { return changeDelegate; }
	}

	public void SetValueChangedDelegate(EZValueChangedDelegate del)
	{
		changeDelegate = del;
	}

	protected void ValueChanged()
	{
		if (changeDelegate != null)
			changeDelegate(this);
	}
}

public class UIButton : AutoSpriteControlBase
{
	public bool IsDragging { get; set; }

	// stand-in only: a click (nothing when the control is disabled)
	public void Press()
	{
		if (controlIsEnabled)
			ValueChanged();
	}
}

public class UIStateToggleBtn : AutoSpriteControlBase
{
	public int stateCount = 2;	// how many states the inspector gave the toggle
	int curState;

	public int StateNum
	{
		get { return curState; }
	}

	public void SetToggleState(int s)
	{
		curState = s;
	}

	// next state, back to 0 after the last
	public void ToggleState()
	{
		curState = (curState + 1) % stateCount;
	}

	// stand-in only: a click, the toggle advances its state and then calls the delegate
	public void Press()
	{
		if (!controlIsEnabled)
			return;
		ToggleState();
		ValueChanged();
	}
}

public class UISlider : AutoSpriteControlBase
{
	float sliderValue;
	MonoBehaviour scriptWithMethodToInvoke = null;	// set in the inspector (data/): the script whose method is called when the value changes
	string methodToInvoke = "";

	// 0 to 1; a value set, by the game or by the player, is told to the delegate and to the inspector's method
	public float Value
	{
		get { return sliderValue; }
		set
		{
			sliderValue = Mathf.Clamp01(value);
			ValueChanged();
			if (scriptWithMethodToInvoke != null)
				scriptWithMethodToInvoke.gameObject.SendMessage(methodToInvoke);
		}
	}

	// stand-in only: the player drags the slider to v
	public void Slide(float v)
	{
		if (controlIsEnabled)
			Value = v;
	}
}
