/*
 * Builds a debug menu at runtime by cloning hidden template rows into m_Settings. Each row's
 * control calls back into the caller's handler.
 */
using SYLELIX;
using UnityEngine;
using UnityEngine.UI;

public class T_Debug : MonoBehaviour {
    [SerializeField] private RectTransform Prefab_Slider;
    [SerializeField] private RectTransform Prefab_Toggle;
    [SerializeField] private RectTransform Prefab_Button;
    [SerializeField] private RectTransform m_Settings;
    // Use this for initialization
    void Start () {
		// The templates are hidden here and are used only as sources for cloning.
		Prefab_Slider.gameObject.SetActive(false);
		Prefab_Toggle.gameObject.SetActive(false);
		Prefab_Button.gameObject.SetActive(false);
    }
	
	public void AddButton(string func, System.Action Handle) {
		var MenuItem = Util.Clone (Prefab_Button, m_Settings, false);
		// Every template needs a child named "Title" that has a Text component, because Find
		// returns null otherwise and the lookup throws.
		MenuItem.transform.Find ("Title").GetComponent<Text> ().text = Util.PrettyName (func);
		Button button = MenuItem.GetComponentInChildren<Button> ();
		Util.AddListener (button.onClick, Handle);
	}

	public void AddToggle(string Name, System.Action<bool> Handle, bool DefaultValue) {
		var MenuItem = Util.Clone (Prefab_Toggle, m_Settings, false);
		MenuItem.transform.Find ("Title").GetComponent<Text> ().text = Name;
		Toggle toggle = MenuItem.GetComponentInChildren<Toggle> ();
		// The listener is attached before isOn is set, so the default calls Handle only when it
		// differs from the template's current state.
		toggle.onValueChanged.AddListener ((bool val) => {
			Handle (val);
		});
		toggle.isOn = DefaultValue;
	}

	public void AddSlider(string Name, float Min, float Max, System.Action<float> Handle, float DefaultValue) {
		var MenuItem = Util.Clone (Prefab_Slider, m_Settings, false);
		MenuItem.transform.Find ("Title").GetComponent<Text> ().text = Name;
		Text valueText = MenuItem.transform.Find ("Value").GetComponent<Text> ();
		Slider slider = MenuItem.GetComponentInChildren<Slider> ();
		// The range is set before the value so that the default is clamped to the new Min and Max.
		slider.minValue = Min;
		slider.maxValue = Max;
		slider.onValueChanged.AddListener ((float val) => {
			valueText.text = Util.Round(val, 2).ToString();
			Handle (val);
		});
		slider.value = DefaultValue;
		// The label is written here directly because setting an unchanged value fires no event.
		valueText.text = Util.Round(slider.value, 2).ToString ();
	}
}
