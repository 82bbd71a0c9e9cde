/*
 * Produces the randomized human whose facts set the player's pattern color and fill the facts
 * panel. Initialize parses a tab-separated spreadsheet from Resources into name and occupation
 * lists. GetRandomFactSet draws from those lists, the age range and the color table. The chosen
 * set is stored in and read back from GameDataManager instead of being held here. Initialize must
 * run before any fact set is generated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One generated human; Copy returns a new instance with every field copied.
/// </summary>
public class HumanFactSet 
{
    public string FirstName;
    public string LastName;
    public string Occupation;

    public bool GenderIsFemale;
    public int Age;
    /// <summary>
    /// Index into HumanFactsManager.FavouriteColors, resolved through GetFavColor.
    /// </summary>
    public int FavouriteColorIndex;

    public string GetFullName()
    {
        return FirstName + " " + LastName;
    }

    public HumanFactSet Copy()
    {
        return new HumanFactSet()
        {
            FirstName = FirstName,
            LastName = LastName,
            Occupation = Occupation,
            GenderIsFemale = GenderIsFemale,
            Age = Age,
            FavouriteColorIndex = FavouriteColorIndex
        };
    }
}

[Serializable]
public class HumanFavouriteColor
{
    public string ColorName;
    /// <summary>
    /// Defaults to white when not set in the inspector.
    /// </summary>
    public Color ColorValue = Color.white;
}

public class HumanFactsManager : Singleton<HumanFactsManager>
{
    public string SpreadsheetPathUnderAssets;
    public MinMaxRange AgeRange;
    public HumanFavouriteColor[] FavouriteColors;

    private HumanFactsCollection _humanFactsCollection;

    public void Initialize()
    {
        _humanFactsCollection = ParseSpreadSheet();
    }
    
    public HumanFactSet GetCurrentHumanFacts()
    {
        return Singleton<GameDataManager>.Instance.GetHumanFacts();
    }

    public void GenerateNewHumanFacts()
    {
        Singleton<GameDataManager>.Instance.SetHumanFacts(GetRandomFactSet());
    }

    public Color GetCurrentColorValue()
    {
        HumanFavouriteColor favColor = GetFavColor(GetCurrentHumanFacts().FavouriteColorIndex);
        return favColor.ColorValue;
    }

    /// <summary>
    /// Out-of-range indexes log an error and fall back to the first color, e.g. index 7 with five
    /// colors returns entry 0, so the table needs at least one entry.
    /// </summary>
    public HumanFavouriteColor GetFavColor(int favouriteColorIndex)
    {
        if (favouriteColorIndex >= 0 && favouriteColorIndex < FavouriteColors.Length)
            return FavouriteColors[favouriteColorIndex];
        Debug.LogError("Unsupported color: " + favouriteColorIndex);
        return FavouriteColors[0];
    }

    public HumanFactSet GetRandomFactSet()
    {
        HumanFactSet newFact = new HumanFactSet();
        // Random.Range with int bounds excludes the maximum, so this yields 0 or 1, an even
        // choice.
        newFact.GenderIsFemale = UnityEngine.Random.Range(0, 2) == 0;

        List<string> firstNames = newFact.GenderIsFemale ? _humanFactsCollection.FirstNamesF : _humanFactsCollection.FirstNamesM;
        // Each pick is uniform over its list; every list must be non-empty, because an empty list
        // has no index 0 to read.
        newFact.FirstName = firstNames[UnityEngine.Random.Range(0, firstNames.Count)];
        newFact.LastName = _humanFactsCollection.LastNames[UnityEngine.Random.Range(0, _humanFactsCollection.LastNames.Count)];
        // The cast truncates, e.g. 34.8 becomes 34.
        newFact.Age = (int)AgeRange.GetRandomValue();
        newFact.FavouriteColorIndex = UnityEngine.Random.Range(0, FavouriteColors.Length);
        newFact.Occupation = _humanFactsCollection.Occupations[UnityEngine.Random.Range(0, _humanFactsCollection.Occupations.Count)];

        return newFact;
    }

    public HumanFactsCollection ParseSpreadSheet()
    {
        HumanFactsCollection newCollection = new HumanFactsCollection();
        newCollection.FirstNamesM = new List<string>();
        newCollection.FirstNamesF = new List<string>();
        newCollection.LastNames = new List<string>();
        newCollection.Occupations = new List<string>();

        var spreadsheetAsset = Resources.Load(SpreadsheetPathUnderAssets) as TextAsset;
        string fileText = spreadsheetAsset.text;

        // Splits on each character of Environment.NewLine; empty entries left between CR and LF
        // are skipped by the blank-line check, and a trailing CR is removed by Trim.
        string[] lines = fileText.Split(Environment.NewLine.ToCharArray());

        // Index 0 is the header row and is skipped.
        for (int i = 1; i < lines.Length; i++)
        {
            if(lines[i].Trim().Length == 0)
            {
                continue;
            }

            // Columns are male first name, female first name, last name and occupation. Each cell
            // may be empty, so the lists can differ in length, but a non-blank row needs at least
            // four tab-separated fields because all four are indexed.
            var values = lines[i].Split("\t".ToCharArray());

            string maleFirstName = values[0].Trim();

            if (!String.IsNullOrEmpty(maleFirstName))
            {
                // Normalizes case to upper first letter and lower rest, e.g. mARY becomes Mary.
                maleFirstName = maleFirstName.Substring(0, 1).ToUpper() + maleFirstName.Substring(1).ToLower();
                newCollection.FirstNamesM.Add(maleFirstName);
            }

            string femaleFirstName = values[1].Trim();

            if (!String.IsNullOrEmpty(femaleFirstName))
            {
                femaleFirstName = femaleFirstName.Substring(0, 1).ToUpper() + femaleFirstName.Substring(1).ToLower();
                newCollection.FirstNamesF.Add(femaleFirstName);
            }

            string lastName = values[2].Trim();

            if (!String.IsNullOrEmpty(lastName))
            {
                lastName = lastName.Substring(0, 1).ToUpper() + lastName.Substring(1).ToLower();
                newCollection.LastNames.Add(lastName);
            }

            string occupation = values[3].Trim();

            if (!String.IsNullOrEmpty(occupation))
            {
                occupation = occupation.Substring(0, 1).ToUpper() + occupation.Substring(1).ToLower();
                newCollection.Occupations.Add(occupation);
            }
        }
        return newCollection;        
    }
}

public class HumanFactsCollection
{
    public List<string> FirstNamesM;
    public List<string> FirstNamesF;
    public List<string> LastNames;
    public List<string> Occupations;
}
