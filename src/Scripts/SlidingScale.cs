/*
 * Maps a user-facing label value onto an actual value with a two-segment linear scale whose
 * segments meet at the defaults. It also converts between label values and a 0..1 slider position.
 * Init must run before use, since it clamps both defaults into their ranges and starts the label
 * at its default. Both setters clamp the label into the LabelValues Min..Max range.
 */
using UnityEngine;

[System.Serializable]
public class SlidingScale {
	
	public Scale LabelValues;
	public Scale ActualValues;
	
	private float _CurrentLabelValue;
	public float CurrentLabelValue {
		get { return _CurrentLabelValue; }
		set { _CurrentLabelValue = Mathf.Min(Mathf.Max(value, LabelValues.Min), LabelValues.Max); }
	}
	
	public bool isLow {
		get { return _CurrentLabelValue < LabelValues.Default; }
	}
	
	public bool isMax {
		get { return _CurrentLabelValue == LabelValues.Max; }
	}
	
	public float ActualValue {
		get
		{
			// Example with labels 0/10/20 and actuals 1/5/9: label 5 gives 1+5/10*4=3, and label
			// 15 gives 5+5/10*4=7.
			return  CurrentLabelValue<=LabelValues.Default ? 
			        ActualValues.Min + (CurrentLabelValue-LabelValues.Min)/(LabelValues.Default-LabelValues.Min)*(ActualValues.Default-ActualValues.Min) :
			        ActualValues.Default + (CurrentLabelValue-LabelValues.Default)/(LabelValues.Max-LabelValues.Default)*(ActualValues.Max-ActualValues.Default);
		}
	}
	
	public float NormalizedValue {
		get { return (_CurrentLabelValue-LabelValues.Min) / (LabelValues.Max-LabelValues.Min); }
		set
		{
			// Values outside 0..1 snap to the ends instead of extrapolating.
			if(value <= 0.0f)
				CurrentLabelValue = LabelValues.Min;
			else if(value >= 1.0f)
				CurrentLabelValue = LabelValues.Max;
			else
				CurrentLabelValue = LabelValues.Min + (LabelValues.Max-LabelValues.Min)*value;
		}
	}
	
	public void Init() {
		
		LabelValues.Default = Mathf.Min(Mathf.Max(LabelValues.Default, LabelValues.Min), LabelValues.Max);
		
		ActualValues.Default = Mathf.Min(Mathf.Max(ActualValues.Default, ActualValues.Min), ActualValues.Max);
		

		_CurrentLabelValue = LabelValues.Default;
	}
	
	public void SetDefault() {
		CurrentLabelValue = LabelValues.Default;
	}
	
	public float GetNormalizedDefault() {
		return (LabelValues.Default-LabelValues.Min) /
			   (LabelValues.Max-LabelValues.Min);
	}
	
	public float GetNormalized(float label_value)
	{
		return (label_value-LabelValues.Min) / (LabelValues.Max-LabelValues.Min);
	}
	
	[System.Serializable]
	public class Scale
	{
		public float Min;
		public float Default;
		public float Max;		
	}
}
