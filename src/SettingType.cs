/*
 * Models one adjustable menu setting whose kind, held in settingValue, picks which stored value is
 * live: an int range, a float range, a bool, a list of strings, or a value of any enum type.
 * Increase and Decrease step the live value by dispatching on the kind; ints, list positions and
 * enum positions wrap around their ends, while floats are clamped. GetValue<T> reads the live
 * value back through Convert.ChangeType. The Enum kind relies on enumValues and enumerationLength,
 * which only the Enum constructors and the Enumeration setter fill.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[System.Serializable]
public class SettingType
{
    public enum SettingValue { Integer, Float, Boolean, Button, StringList, StartGameButton, Enum, IntFloatChangeable };
    [SerializeField]
    public SettingValue settingValue;

    [SerializeField]
    public System.Enum enumeration;
    int enumerationLength;
    [SerializeField]
    System.Array enumValues;
    [SerializeField]
    int currentlySelectedEnum;

    [SerializeField]
    bool hasText = false;

    /// <summary>
    /// This is the display label: the enum's name for the Enum kind, and the current list entry for
    /// Integer settings built with a name list.
    /// </summary>
    [SerializeField]
    string valueName;
    [SerializeField]
    bool isSelected;

    [SerializeField]
    int intValue;
    [SerializeField]
    int intValueMin;
    [SerializeField]
    int intValueMax;
    /// <summary>
    /// Only the name-list constructor reads these, turning an exclusive bound into an inclusive
    /// one.
    /// </summary>
    bool inclusiveMax;
    bool inclusiveMin;

    [SerializeField]
    float floatValue;
    [SerializeField]
    float floatValueMin;
    [SerializeField]
    float floatValueMax;

    [SerializeField]
    bool boolValue;
    [SerializeField]
    bool defaultBoolValue;

    [SerializeField]
    string stringListSelection;
    [SerializeField]
    List<string> stringList = new List<string>();
    [SerializeField]
    bool hasStringList;
    /// <summary>
    /// This is the position in stringList. It is not serialized, so it starts at 0 on each load,
    /// and both the Integer and StringList kinds use it.
    /// </summary>
    int stringListCounter;

    #region Getters and Setters of Variables
    public SettingValue SettingValueType { get { return settingValue; } set { settingValue = value; } }
    public string ValueName { get { return valueName; } set { valueName = value; } }
    public int IntValue { get { return intValue; } set { intValue = value; } }
    public int IntValueMin { get { return intValueMin; } set { intValueMin = value; } }
    public int IntValueMax { get { return intValueMax; } set { intValueMax = value; } }
    public float FloatValue { get { return floatValue; } set { floatValue = value; } }
    public float FloatValueMin { get { return floatValueMin; } set { floatValueMin = value; } }
    public float FloatValueMax { get { return floatValueMax; } set { floatValueMax = value; } }
    public string StringListSelection { get { return stringListSelection; } set { stringListSelection = value; } }
    public List<string> StringList { get { return stringList; } set { stringList = value; } }
    public int StringListCounter { get { return stringListCounter; } set { stringListCounter = value; } }
    public bool HasStringList { get { return hasStringList; } }
    public bool BoolValue { get { return boolValue; } set { boolValue = value; } }
    public bool DefaultBoolValue { get { return defaultBoolValue; } set { defaultBoolValue = value; } }
    public bool IsSelected { get { return isSelected; } set { isSelected = value; } }
    public bool HasText { get { return hasText; } set { hasText = value; } }
    public int CurrentlySelectedEnum { get { return currentlySelectedEnum; } set { currentlySelectedEnum = value; } }
    public System.Enum Enumeration
    {
        get { return enumeration; }
        // Assigning an enum switches the kind to Enum and refreshes the name, length and value
        // table, but leaves currentlySelectedEnum where it was.
        set { enumeration = value; valueName = enumeration.ToString(); settingValue = SettingValue.Enum; enumerationLength = Enum.GetValues(value.GetType()).Length;
            enumValues = Enum.GetValues(value.GetType());
        }
    }
    #endregion
    #region Constructors
    public SettingType()
    {
        valueName = "Value Name";
    }

    public SettingType(System.Enum en)
    {
        enumeration = en;
        valueName = enumeration.ToString();
        settingValue = SettingValue.Enum;
        // enumValues holds the type's values in Enum.GetValues order, which the counters index
        // into; the index starts at 0, not at the position of en.
        enumerationLength = Enum.GetValues(en.GetType()).Length;
        enumValues = Enum.GetValues(en.GetType());
    }

    public SettingType(System.Enum en, int def)
    {
        enumeration = en;
        valueName = enumeration.ToString();
        settingValue = SettingValue.Enum;
        enumerationLength = Enum.GetValues(en.GetType()).Length;
        enumValues = Enum.GetValues(en.GetType());
        // def is an index into Enum.GetValues order, not an underlying enum value.
        currentlySelectedEnum = def;
    }

    public SettingType(int x, int min, int max)
    {
        valueName = "Value Name";
        settingValue = SettingValue.Integer;
        intValue = x;
        intValueMin = min;
        intValueMax = max;
    }

    public SettingType(float x, float min, float max)
    {
        valueName = "Value Name";
        settingValue = SettingValue.Float;
        floatValue = x;
        floatValueMin = min;
        floatValueMax = max;
    }

    public SettingType(int x, int min, int max, bool inMax, bool inMin, List<string> nameList)
    {
        valueName = "Value Name";
        settingValue = SettingValue.Integer;
        intValue = x;
        intValueMin = min;
        intValueMax = max;
        inclusiveMax = inMax;
        inclusiveMin = inMin;

        // The names are copied, so later changes to nameList do not reach this setting.
        for(int i = 0; i < nameList.Count; i++)
        {
            stringList.Add(nameList[i]);
        }

        hasStringList = true;

        // Stored bounds become inclusive: min 0 and max 5 with both flags false becomes 1 to 4.
        if (!inclusiveMax)
        {
            intValueMax--;
        }

        if(!inclusiveMin)
        {
            intValueMin++;
        }
    }

    /// <summary>
    /// Only the kind is set; valueName stays null and every value keeps its default.
    /// </summary>
    public SettingType (SettingValue val)
    {
        settingValue = val;
    }
    #endregion

    #region Setter and Getter functions
    /// <summary>
    /// Kinds without a case here, such as IntFloatChangeable, are left unchanged.
    /// </summary>
    public void Increase()
    {
        switch(settingValue)
        {
            case SettingValue.Integer:
                IncreaseIntValue();
                break;
            case SettingValue.Float:
                // The step is fixed at 0.5 in both directions.
                IncreaseFloatValue(0.5f);
                break;
            case SettingValue.Boolean:
                ChangeBool();
                break;
            case SettingValue.StringList:
                IncreaseStringListCounter();
                break;
            case SettingValue.Enum:
               IncreaseEnumCounter();
               break;
            case SettingValue.Button:
            case SettingValue.StartGameButton:
               break;
        }
    }

    public void Decrease()
    {
        switch (settingValue)
        {
            case SettingValue.Integer:
                DecreaseIntValue();
                break;
            case SettingValue.Float:
                DecreaseFloatValue(0.5f);
                break;
            case SettingValue.Boolean:
                ChangeBool();
                break;
            case SettingValue.StringList:
                DecreaseStringListCounter();
                break;
            case SettingValue.Enum:
                DecreaseEnumCounter();
                break;
            case SettingValue.Button:
            case SettingValue.StartGameButton:
                break;
        }
    }

    private void IncreaseIntValue()
    {
        intValue++;

        // The value wraps instead of clamping: with min 0 and max 3, increasing from 3 gives 0.
        if (intValue > intValueMax)
        {
            intValue = intValueMin;
        }

        // The label index advances with the value but wraps on the list's own length, so value and
        // label stay aligned only when the range size equals the list size.
        if(hasStringList)
        {
            stringListCounter++;

            if(stringListCounter > stringList.Count - 1)
            {
                stringListCounter = 0;
            }

            valueName = stringList[stringListCounter];
        }
    }

    private void DecreaseIntValue()
    {
        intValue--;

        if(intValue < intValueMin)
        {
            intValue = intValueMax;
        }

        if (hasStringList)
        {
            stringListCounter--;

            if (stringListCounter < 0)
            {
                stringListCounter = stringList.Count-1;
            }

            valueName = stringList[stringListCounter];
        }
    }

    private void IncreaseFloatValue(float amt)
    {
        floatValue += amt;

        // The value is clamped instead of wrapped: with max 10, a value of 9.8 becomes 10.3 and is
        // stored as 10.
        if(floatValue > floatValueMax)
        {
            floatValue = floatValueMax;
        }
    }

    private void DecreaseFloatValue(float amt)
    {
        floatValue -= amt;

        if (floatValue < floatValueMin)
        {
            floatValue = floatValueMin;
        }
    }

    private void IncreaseStringListCounter()
    {
        stringListCounter++;

        // The counter wraps to 0 past the last entry; with an empty list, the lookup below throws.
        if (stringListCounter > stringList.Count - 1)
        {
            stringListCounter = 0;
        }

        stringListSelection = stringList[stringListCounter];
    }

    private void DecreaseStringListCounter()
    {
        stringListCounter--;

        if (stringListCounter < 0)
        {
            stringListCounter = stringList.Count - 1;
        }

        stringListSelection = stringList[stringListCounter];
    }

    private void IncreaseEnumCounter()
    {
        currentlySelectedEnum++;

        if(currentlySelectedEnum > enumerationLength - 1)
        {
            currentlySelectedEnum = 0;
        }

        // Enum.ToObject turns the boxed entry from enumValues back into the enum type, so
        // enumeration and valueName follow the index.
        enumeration = (Enum)Enum.ToObject(enumeration.GetType(), enumValues.GetValue(currentlySelectedEnum));
        valueName = enumeration.ToString();
    }

    private void DecreaseEnumCounter()
    {
        currentlySelectedEnum--;

        if (currentlySelectedEnum < 0)
        {
            // The counter wraps to the last value: with three members, index 0 steps back to 2.
            currentlySelectedEnum = enumerationLength - 1;
        }

        enumeration = (Enum)Enum.ToObject(enumeration.GetType(), enumValues.GetValue(currentlySelectedEnum));
        valueName = enumeration.ToString();
    }

    /// <summary>
    /// This toggles, so Increase and Decrease both flip a Boolean setting.
    /// </summary>
    private void ChangeBool()
    {
        if(!boolValue)
        {
            boolValue = true;
        }
        else
        {
            boolValue = false;
        }
    }

    /// <summary>
    /// Only Boolean settings have a stored default; other kinds keep their current value.
    /// </summary>
    public void SetDefaultValue()
    {
        switch(settingValue)
        {
            case SettingValue.Integer:
            case SettingValue.Float:
                break;
            case SettingValue.Boolean:
                boolValue = defaultBoolValue;
                break;
        }
    }

    /// <summary>
    /// Converts the stored value with Convert.ChangeType, e.g. GetValue&lt;float&gt;() on an
    /// Integer setting holding 3 gives 3f. Button kinds have no case and yield default(T).
    /// </summary>
    public T GetValue<T>()
    {
        T value = default(T);

        switch(settingValue)
        {
            case SettingValue.Integer:
                value = (T)Convert.ChangeType(intValue , typeof(T));
                break;
            case SettingValue.Float:
                value = (T)Convert.ChangeType(floatValue, typeof(T));
                break;
            case SettingValue.Boolean:
                value = (T)Convert.ChangeType(boolValue, typeof(T));
                break;
            case SettingValue.StringList:
                // The StringList kind returns the entry at the counter, not stringListSelection;
                // the two match after any Increase or Decrease.
                value = (T)Convert.ChangeType(stringList[stringListCounter], typeof(T));
                break;
            case SettingValue.Enum:
                // The Enum kind converts the enum itself, so T can be the enum type, a numeric
                // type or string.
                value = (T)Convert.ChangeType(enumeration, typeof(T));
                break;
        }

        return (T)Convert.ChangeType(value, typeof(T));
    }
    #endregion
}
