/*
 * A serializable tag with a name, a numeric id and an optional color; hasColor marks whether the
 * color counts in color searches.
 */
using UnityEngine;

[System.Serializable]
public class TagElement
{
    public int identifier;
    public string elementName = "Default";

    public int id = 0;
    public bool hasColor = false;
    public bool showInfo = false;

    public Color color = Color.white;

    public string Name { get { return elementName; } }
    public int ID { get { return id; } set { id = value; } }
    /// <summary>
    /// Writing through Color sets hasColor, while the three-argument constructor writes the field
    /// directly and leaves hasColor false.
    /// </summary>
    public Color Color { get { return color; } set { color = value; if (!hasColor) { hasColor = true; } } }

    public TagElement()
    {
        elementName = "Default";
        id = 0;
        hasColor = true;
        color = Color.white;
    }

    public TagElement(string s)
    {
        elementName = s;
    }

    public TagElement(string s, int i, Color c)
    {
        elementName = s;
        id = i;
        color = c;
    }

    public TagElement(string s, int i)
    {
        elementName = s;
        id = i;
        hasColor = false;
    }
}
