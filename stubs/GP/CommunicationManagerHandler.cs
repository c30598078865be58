// Stand-in for the GP link: the exchange with the GP host program, as modules of parameters that GP reads.
// No GP program here: the parameters stay in memory, for the host to read back.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LorreNix.Parameters;

public class CommunicationManagerHandler : MonoBehaviour
{
    public List<CommunicationModule> CommunicationModules = new List<CommunicationModule>();

    public void AddCommunicationModule(CommunicationModule module)
    {
        CommunicationModules.Add(module);
    }

    public void RefreshInputFile()
    {
        Debug.Log(gameObject.name + ": input file refreshed.");
    }
}

public class CommunicationModule
{
    public string Name;
    public Dictionary<string, CommunicationParameter> Parameters = new Dictionary<string, CommunicationParameter>();

    public CommunicationModule(string name)
    {
        Name = name;
    }
}

public abstract class AParameter
{
    public enum Type { RESULTPARAMETER }
}

public enum ParameterStatusType { NOT_TESTED }

public enum ParameterUIComponentType { TEXT }

public class DictionaryStringString : Dictionary<string, string> { }

public class CommunicationParameter : AParameter
{
    public string Id = Guid.NewGuid().ToString();
    public DictionaryStringString Name = new DictionaryStringString();
    public string Suffix;
    readonly List<UnityEngine.Object> uiObjects;

    public CommunicationParameter(DictionaryStringString description, ParameterStatusType status, ParameterUIComponentType uiComponentType, string treatment,
        GameObject plane, string category, string defaultValue, List<UnityEngine.Object> uiObjects, SliderBlock sliderBlock,
        bool visible, Type type, string prefix, string suffix, bool editable)
    {
        this.uiObjects = uiObjects;
        Suffix = suffix;
    }

    // The value as GP reads it: the text of the Text among the UI objects.
    public string Value => uiObjects.OfType<Text>().First().text;
}

namespace LorreNix.Parameters
{
    public class SliderBlock { }
}
