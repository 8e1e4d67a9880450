using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Parses text into rows, one per line. An empty line yields a row holding one empty item.
/// </summary>
public class CsvData : IEnumerable<CsvRow>
{
    private List<CsvRow> csvRowList;

    public CsvData(string textData)
    {
        using (StringReader stringReader = new StringReader(textData))
        {
            csvRowList = new List<CsvRow>();
            string lineText = stringReader.ReadLine();
            while(lineText != null)
            {
                csvRowList.Add(new CsvRow(lineText));
                lineText = stringReader.ReadLine();
            }
        }
    }

    public int Count
    {
        get
        {
            return csvRowList.Count;
        }
    }

    public CsvRow this[int index]
    {
        get
        {
            return csvRowList[index];
        }
    }

    public IEnumerator<CsvRow> GetEnumerator()
    {
        foreach(CsvRow csvRow in csvRowList)
        {
            yield return csvRow;
        }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }

}

/// <summary>
/// Splits one line on the separator and rejoins pieces that fall inside double quotes.
/// </summary>
public class CsvRow : IEnumerable<string>
{
	// Default separator is comma
	private static readonly char defaultSeparator = ',';

    private List<string> itemList;

    public CsvRow(string textRow)
        : this(textRow, defaultSeparator) { }

    /// <summary>
    /// Example: a,"b,c",d gives a, b,c and d. Outer quotes are dropped, and quotes inside an item
    /// are kept as they are.
    /// </summary>
    public CsvRow(string textData, char separator)
    {
        itemList = new List<string>();
        string[] splittedItems = textData.Split(separator);
        string joinedItem = string.Empty;
        bool itemHasQuotes = false;
        foreach(string item in splittedItems)
        {
            // Item has quotes means that previous separator was inside text
            if (itemHasQuotes)
            {
                // Restores the separator that Split removed inside the quoted item.
                joinedItem += separator;
            }

            joinedItem += item;

            // Check for quotes
            if(itemHasQuotes == false && item.StartsWith("\""))
            {
                // Item begins quote
                itemHasQuotes = true;
                joinedItem = joinedItem.Substring(1);
            }

            // Checked after the start test on what is left, so "x" opens and closes in the same
            // piece and a lone opening quote does not close itself.
            if(itemHasQuotes && joinedItem.EndsWith("\""))
            {
                // End of item quote
                itemHasQuotes = false;
                joinedItem = joinedItem.Substring(0, joinedItem.Length - 1);
            }

            // End of item
            if(itemHasQuotes == false)
            {
                itemList.Add(joinedItem);
                joinedItem = string.Empty;
            }
        }

        // A quoted item never closed keeps the text gathered up to the end of the line.
        if(itemHasQuotes)
        {
            itemList.Add(joinedItem);
        }
    }

    public int Count
    {
        get
        {
            return itemList.Count;
        }
    }

    public string this[int index]
    {
        get
        {
            return itemList[index];
        }
    }

    public IEnumerator<string> GetEnumerator()
    {
        foreach(string item in itemList)
        {
            yield return item;
        }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }
}
