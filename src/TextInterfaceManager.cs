/*
 * Loads the interface strings for a language from Resources/json/Interface and returns the text
 * for a key, either flat or as a dotted path. When the language file is missing it falls back to
 * English. The language actually loaded is saved in PlayerPrefs under "language", which
 * GameManager reads at its next start.
 */
using UnityEngine;
using LitJson;
    
public class TextInterfaceManager
{
    private JsonData TextSet;

    public TextInterfaceManager(string language)
    {
        changeLanguage(language);
    }

    public void changeLanguage(string lang)
    {
        readDictionary(lang);
    }

    public void readDictionary(string locale)
    {
        string json;

        string langToSave = "English";
        
        TextAsset JsonFile = Resources.Load<TextAsset>("json/Interface/" + locale);
        if (JsonFile != null)
        {
            json = JsonFile.text;
            langToSave = locale;
        }
        else
        {
            JsonFile = Resources.Load<TextAsset>("json/Interface/English");
            json = JsonFile.text;
        }

        // Transformation du json
        TextSet = JsonMapper.ToObject(json)["translations"];

        // The fallback saves "English", not the requested language that was missing.
        PlayerPrefs.SetString("language", langToSave);
    }

    /**
	 * Méthode de récupération du texte associé à une clef
	 */
    public string getTranslation(string key)
    {
        // A whole key is tried first as a flat entry.
        if (TextSet.Keys.Contains(key))
        {
            return TextSet[key].ToString();
        }
        else // si keys du genre test.test.test
        {
            // For example, "home.title" looks up TextSet["home"]["title"].
            string[] newKeys = key.Split('.');
            JsonData point = TextSet;
            foreach (string newKey in newKeys)
            {
                if (point.Keys.Contains(newKey))
                {
                    point = point[newKey];
                }
                else
                {
                    point = null;
                    break;
                }
            }
            if (point!=null)
            {
                return point.ToString();
            }
            else
            {
                // Returning the key itself makes missing text visible on screen.
                return key; // translate not found
            }
        }

    }

}
