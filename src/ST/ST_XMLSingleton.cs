using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// A singleton whose public fields are filled from Resources/XML/&lt;class name&gt;.xml before
/// Initialize runs. The root element is the class name and each field is a child element of the
/// field's name, read with XmlSerializer.
/// </summary>
public abstract class ST_XMLSingleton<T> : ST_Singleton<T> where T : ST_XMLSingleton<T> {
    private const string PATH = "XML/";

    protected override void LoadDefinition() {
        TextAsset aAsset = Resources.Load<TextAsset>(PATH + typeof(T).Name);
        XElement aRoot = XElement.Parse(aAsset.text);
        foreach (FieldInfo aField in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
            XElement aElement = aRoot.Element(aField.Name);
            if (aElement == null) {
                continue;
            }
            XmlSerializer aSerializer = new XmlSerializer(aField.FieldType, new XmlRootAttribute(aField.Name));
            using (XmlReader aReader = aElement.CreateReader()) {
                aField.SetValue(this, aSerializer.Deserialize(aReader));
            }
        }
    }
}
