using System;

/// <summary>
/// The links that Info reads from the JSON at jsonUrl. JsonUtility fills these public fields by name.
/// </summary>
[Serializable]
public class Links
{
    public string facebook;
    public string youtube;
    public string instagram;
    public string privacyPolicy;
}
