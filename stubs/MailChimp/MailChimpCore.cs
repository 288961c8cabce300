// Stand-in for MailChimp for Unity (MailChimpCore): no server can be reached, so a mailing list is kept in memory for the run and answers like the MailChimp XML API.
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using UnityEngine;

public class MailChimpCore : MonoBehaviour
{
    public delegate void Callback(XmlDocument doc);

    // Kept (and copied by the callers before each Subscribe); no server is called with them.
    public string apiKey;
    public string listId;
    public string dataCenter;
    public string groupingsName;
    public string groupValue;

    /// <summary>True when the last answer was an error (&lt;code&gt; 214: already on the list, 502: not an address).</summary>
    public bool isErrored;

    readonly HashSet<string> list = new HashSet<string>();
    static MailChimpCore instance;

    /// <summary>The shared instance, created (and kept across scenes) on first use.</summary>
    public static MailChimpCore Instance()
    {
        if (instance == null)
        {
            GameObject go = new GameObject("MailChimpCore");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<MailChimpCore>();
        }
        return instance;
    }

    /// <summary>Adds the address to the list; the answer arrives the next frame, as a web answer would.</summary>
    public void Subscribe(string firstname, string lastname, string email, Callback cb)
    {
        StartCoroutine(Answer(email, cb));
    }

    IEnumerator Answer(string email, Callback cb)
    {
        yield return null;
        XmlDocument doc = new XmlDocument();
        if (!Regex.IsMatch(email ?? "", @"^[^@\s]+@[^@\s]+$"))
            Error(doc, 502, "Invalid email address: " + email);
        else if (!list.Add(email))
            Error(doc, 214, email + " is already subscribed to list " + listId);
        else
        {
            isErrored = false;
            doc.LoadXml("<MCAPI type=\"boolean\">true</MCAPI>");
        }
        Debug.Log("MailChimp: subscribe " + email + " -> " + doc.DocumentElement.OuterXml);
        if (cb != null) cb(doc);
    }

    void Error(XmlDocument doc, int code, string message)
    {
        isErrored = true;
        XmlElement root = doc.CreateElement("MCAPI");
        root.SetAttribute("type", "array");
        XmlElement err = doc.CreateElement("error");
        err.InnerText = message;
        XmlElement c = doc.CreateElement("code");
        c.InnerText = code.ToString();
        root.AppendChild(err);
        root.AppendChild(c);
        doc.AppendChild(root);
    }
}
