/*
 * Draws an IMGUI sign-up form and submits it through the MailChimpCore singleton. Field keeps each
 * text box's value in the options table under its merge-field key. Validate checks those values.
 * The Sign Up button copies the inspector settings onto the core and then subscribes. Alert
 * coroutines swap the form for a message box for three seconds by flipping isDrawn and
 * isShowingAlert, then bring the form back.
 */
using UnityEngine;
using System.Collections;
using System.Xml;

public class MailChimpUI : MonoBehaviour
{
	public string apiKey;
	public string listId;
	public string dataCenter;
	public string groupingsName;
	public string groupValue;
	
	public string loadLevelOnSuccess = string.Empty;
	public bool isDrawn = false;
	public bool isShowingAlert = false;
	
	public string formTitle = "Register to Receive Updates";
	
	/// <summary>
	/// Keyed by FNAME, LNAME and email_address. Field writes it, and Validate and the Subscribe
	/// call read the same keys.
	/// </summary>
	Hashtable options = new Hashtable();
	string alertMessage = string.Empty;
	
	void OnGUI()
	{
		if (options == null)
		{
			options = new Hashtable();
		}
		
		if (isDrawn)
		{
			GUILayout.BeginArea(new Rect(Screen.width * 0.25f, Screen.height * 0.25f, Screen.width * 0.5f, Screen.height * 0.25f));
			
			GUILayout.BeginVertical("box");
			
				GUILayout.Box(formTitle);
			
				Field("First Name", "FNAME");
			
				GUILayout.FlexibleSpace();
			
				Field("Last Name", "LNAME");
			
				GUILayout.FlexibleSpace();
			
				Field("Email", "email_address");
			
				GUILayout.FlexibleSpace();
			
				GUILayout.BeginHorizontal();
					GUILayout.FlexibleSpace();
			
					if (GUILayout.Button("Sign Up!"))
					{
						if (Validate())
						{
							// Shown first so the form is hidden while the request is pending. The
							// response's own alert then replaces this message and runs its own
							// three seconds.
							StartCoroutine(Alert("Sit Tight", null));
							
							var mc = MailChimpCore.Instance();
							
							mc.apiKey = apiKey;
							mc.listId = listId;
							mc.dataCenter = dataCenter;
							mc.groupValue = groupValue;
							mc.groupingsName = groupingsName;
							
							mc.Subscribe
							(
								options["FNAME"].ToString(),
								options["LNAME"].ToString(),
								options["email_address"].ToString(),
								delegate(XmlDocument doc)
								{
									// On the error path, the text of the first code element picks
									// the message. With no such element, code stays 0 and the
									// generic failure message is shown.
									if (mc.isErrored)
									{
										XmlNodeList codes = doc.GetElementsByTagName("code");
										int code = 0;
										if (codes.Count > 0)
										{
											code = int.Parse(codes[0].InnerText);
										}
										
										if (code == 214)
										{
											StartCoroutine(Alert("According to our records, you're already registered. Also, You Rock!", null));
										}
										else
										{
											StartCoroutine(Alert("There was a problem with your submission, try again later.", null));
										}
									}
									else
									{
										isDrawn = false;
										
										StartCoroutine(Alert("You are awesome (and good looking.) We'll be in touch.", delegate()
										{
											// This runs after Alert has already set isDrawn back
											// to true, so the else branch hides the form again
											// rather than leaving it up.
											if (loadLevelOnSuccess != string.Empty)
											{
												Application.LoadLevel(loadLevelOnSuccess);
											}
											else
											{
												isDrawn = false;
											}
										}));
									}
								}
							);
						}
						else
						{
							StartCoroutine(Alert("There seems to be a problem with some of the values you entered, did you fill out the whole form?", null));
						}
					}
					
					GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
			
			GUILayout.EndVertical();
			
			GUILayout.EndArea();
		}
		
		if (isShowingAlert)
		{
			GUILayout.BeginArea(new Rect(Screen.width * 0.3f, Screen.height * 0.2f, Screen.width * 0.4f, Screen.height * 0.2f));
			
			GUILayout.BeginVertical("box");
				GUILayout.FlexibleSpace();
			
				GUILayout.BeginHorizontal();
					GUILayout.FlexibleSpace();
					GUILayout.Label(alertMessage);
					GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
			
				GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
			
			GUILayout.EndArea();
		}
	}
	
	bool Validate()
	{
		bool isValid = false;
		
		// All three keys must exist and both names must be non-empty. IndexOf > 0 needs at least
		// one character before the @, so "@x.com" and "bob" both fail while "b@x" passes.
		if
		(
			options.Contains("email_address")
			&& options.Contains("FNAME")
			&& options.Contains("LNAME")
			&& options["email_address"].ToString().IndexOf("@") > 0
			&& options["FNAME"].ToString() != string.Empty
			&& options["LNAME"].ToString() != string.Empty
		)
		{
			isValid = true;
		}
		
		return isValid;
	}
	
	void Field(string label, string name)
	{
		GUILayout.BeginHorizontal();
	
			GUILayout.Label(label, GUILayout.Width(Screen.width * 0.2f));
	
			// A missing Hashtable key reads as null, so seeding an empty string keeps the ToString
			// below from throwing the first time a field is drawn.
			if (!options.Contains(name))
			{
				options[name] = string.Empty;
			}
			
			options[name] = GUILayout.TextField(options[name].ToString());
			
		GUILayout.EndHorizontal();	
	}
	
	/// <summary>
	/// Hides the form and shows message for three seconds. Then, unless a newer alert replaced it,
	/// it shows the form again, clears the message and runs cb if given.
	/// </summary>
	IEnumerator Alert(string message, Callback cb)
	{
		alertMessage = message;
		
		isShowingAlert = true;
		isDrawn = false;
		
		yield return new WaitForSeconds(3);
		
		// A newer alert (the answer after "Sit Tight") keeps the screen for its own three seconds.
		if (alertMessage != message)
			yield break;
		
		isShowingAlert = false;
		isDrawn = true;
		alertMessage = string.Empty;
		
		if (cb != null)
		{
			cb();
		}
	}
	
	public delegate void Callback();
}
