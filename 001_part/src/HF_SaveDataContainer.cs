/*
 * Keeps save data as three tables keyed by string, for ints, floats and strings, and moves them to
 * and from disk. To save, it flattens the tables into one delimited string, optionally XORs every
 * character with a fixed constant, puts a one-character XOR checksum in front and writes the file.
 * Loading undoes these steps in reverse order, so plain saves must be read with Load and encoded
 * ones with LoadAndDecrypt. If a load throws for any reason, the file is replaced by an empty one
 * and an empty container is returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

public class HF_SaveDataContainer
{
    /// <summary>
    /// The tables are written in this order, and the parsers rely on it: entries before the first
    /// '²' go to ints, entries between the two go to floats, and entries after the second go to
    /// strings. Keys and string values must not contain '■' or '²', because the parsers treat both
    /// as separators.
    /// </summary>
    public Dictionary<string, int> IntDataEntries = new Dictionary<string, int>();
    public Dictionary<string, float> FloatDataEntries = new Dictionary<string, float>();
    public Dictionary<string, string> StringDataEntries = new Dictionary<string, string>();

    /// <summary>
    /// FileMode.Create empties any existing file before writing. Any exception, such as an
    /// unwritable path, is caught here, so the caller gets no sign that nothing was saved.
    /// </summary>
    public void Save(string path)
    {
        try
        {
            using (FileStream fileStream = new FileStream(path, FileMode.Create))
            {
                string text = HF_SaveDataContainer.AddHashsum(HF_SaveDataContainer.ConvertToString(this));
                using (StreamWriter streamWriter = new StreamWriter(fileStream))
                {
                    for (int i = 0; i < text.Length; i++)
                    {
                        streamWriter.Write(text[i]);
                    }
                    streamWriter.Flush();
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// The checksum is taken over the encoded characters, which is the form LoadAndDecrypt checks
    /// before it decodes.
    /// </summary>
    public void SaveAndEncrypt(string path)
    {
        try
        {
            using (FileStream fileStream = new FileStream(path, FileMode.Create))
            {
                string text = HF_SaveDataContainer.AddHashsum(HF_SaveDataContainer.EncryptDecryptString(HF_SaveDataContainer.ConvertToString(this)));
                using (StreamWriter streamWriter = new StreamWriter(fileStream))
                {
                    for (int i = 0; i < text.Length; i++)
                    {
                        streamWriter.Write(text[i]);
                    }
                    streamWriter.Flush();
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Writes each entry as key, '■', value, with '■' between entries and '²' closing each table,
    /// so two '²' always appear even when tables are empty. Example: ints {a:1,b:2}, no floats,
    /// string {n:x} gives "a■1■b■2²²n■x". Floats are written and read in the invariant culture, so a
    /// file reads the same whatever the system's decimal separator.
    /// </summary>
    private static string ConvertToString(HF_SaveDataContainer container)
    {
        string result = string.Empty;
        int intCount = container.IntDataEntries.Count;
        int floatCount = container.FloatDataEntries.Count;
        int stringCount = container.StringDataEntries.Count;
        string[] intKeys = new string[intCount];
        string[] floatKeys = new string[floatCount];
        string[] stringKeys = new string[stringCount];
        // A Dictionary lists its Keys and Values in matching order, so index i in the key array
        // pairs with index i in the value array.
        container.IntDataEntries.Keys.CopyTo(intKeys, 0);
        container.FloatDataEntries.Keys.CopyTo(floatKeys, 0);
        container.StringDataEntries.Keys.CopyTo(stringKeys, 0);
        int[] intValues = new int[intCount];
        float[] floatValues = new float[floatCount];
        string[] stringValues = new string[stringCount];
        container.IntDataEntries.Values.CopyTo(intValues, 0);
        container.FloatDataEntries.Values.CopyTo(floatValues, 0);
        container.StringDataEntries.Values.CopyTo(stringValues, 0);
        for (int i = 0; i < intCount; i++)
        {
            result += intKeys[i];
            result += '\u25a0';
            result += intValues[i];
            if (i != intCount - 1)
            {
                result += '\u25a0';
            }
        }
        result += '\u00b2';
        for (int j = 0; j < floatCount; j++)
        {
            result += floatKeys[j];
            result += '\u25a0';
            result += floatValues[j].ToString(CultureInfo.InvariantCulture);
            if (j != floatCount - 1)
            {
                result += '\u25a0';
            }
        }
        result += '\u00b2';
        for (int k = 0; k < stringCount; k++)
        {
            result += stringKeys[k];
            result += '\u25a0';
            result += stringValues[k];
            if (k != stringCount - 1)
            {
                result += '\u25a0';
            }
        }
        return result;
    }

    /// <summary>
    /// Used only in Load's recovery path, where the file has just been emptied, so it reads nothing
    /// and returns an empty container.
    /// </summary>
    private static HF_SaveDataContainer ParseStream(Stream stream)
    {
        HF_SaveDataContainer container = new HF_SaveDataContainer();
        using (StreamReader streamReader = new StreamReader(stream))
        {
            string key = string.Empty;
            string value = string.Empty;
            int table = 0;
            bool readingKey = true;
            while (!streamReader.EndOfStream)
            {
                char c = (char)streamReader.Read();
                // EndOfStream is tested after the Read, so it is already true while the last
                // character is handled; that mirrors ParseString's last-index case.
                if (c == '■' || c == '²' || streamReader.EndOfStream)
                {
                    readingKey = ((c != '²') ? (!readingKey) : true);
                    if (readingKey && key != string.Empty)
                    {
                        if (streamReader.EndOfStream)
                        {
                            value += c;
                        }
                        if (table == 0)
                        {
                            container.IntDataEntries.Add(key, int.Parse(value));
                        }
                        else if (table == 1)
                        {
                            container.FloatDataEntries.Add(key, float.Parse(value, CultureInfo.InvariantCulture));
                        }
                        else
                        {
                            container.StringDataEntries.Add(key, value);
                        }
                        key = string.Empty;
                        value = string.Empty;
                    }
                    if (c == '²')
                    {
                        table++;
                    }
                }
                else if (readingKey)
                {
                    key += c;
                }
                else
                {
                    value += c;
                }
            }
            return container;
        }
    }

    /// <summary>
    /// A state machine: readingKey sends characters to the key or the value, '■' flips it, '²'
    /// forces key mode and moves to the next table, and an entry is stored when a flip returns to
    /// key mode with a key collected. Trace of "a■1²": 'a' makes key "a", '■' switches to value
    /// mode, '1' makes value "1", and '²' switches back to key mode, which stores a:1 in the int
    /// table and sets table to 1.
    /// </summary>
    private static HF_SaveDataContainer ParseString(string data)
    {
        HF_SaveDataContainer container = new HF_SaveDataContainer();
        string key = string.Empty;
        string value = string.Empty;
        int table = 0;
        bool readingKey = true;
        for (int i = 0; i < data.Length; i++)
        {
            char c = data[i];
            // The last character also counts as a boundary, because the final string entry has no
            // separator after it. A normal character flips to key mode and is added to the value
            // before the entry is stored, so text ending in "n■x" stores n:x.
            if (c == '■' || c == '²' || i == data.Length - 1)
            {
                readingKey = ((c != '²') ? (!readingKey) : true);
                // The non-empty key test skips boundaries that close nothing, such as the second
                // '²' after an empty float table.
                if (readingKey && key != string.Empty)
                {
                    if (i == data.Length - 1)
                    {
                        value += c;
                    }
                    // table counts the '²' marks seen so far: 0 means ints, 1 means floats, and
                    // anything higher means strings. A bad number makes Parse throw and a repeated
                    // key makes Add throw; in Load, either lands in the catch that recreates the
                    // file.
                    if (table == 0)
                    {
                        container.IntDataEntries.Add(key, int.Parse(value));
                    }
                    else if (table == 1)
                    {
                        container.FloatDataEntries.Add(key, float.Parse(value, CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        container.StringDataEntries.Add(key, value);
                    }
                    key = string.Empty;
                    value = string.Empty;
                }
                if (c == '²')
                {
                    table++;
                }
            }
            else if (readingKey)
            {
                key += c;
            }
            else
            {
                value += c;
            }
        }
        return container;
    }

    /// <summary>
    /// A null from CheckAndRemoveHashsum sets the corrupted flag and throws. A missing file or a
    /// parse error takes the same catch, which recreates the file empty and returns an empty
    /// container.
    /// </summary>
    public static HF_SaveDataContainer Load(string path)
    {
        try
        {
            using (FileStream stream = new FileStream(path, FileMode.Open))
            {
                using (StreamReader streamReader = new StreamReader(stream))
                {
                    string input = HF_SaveDataContainer.CheckAndRemoveHashsum(streamReader.ReadToEnd());
                    if (input == null)
                    {
                        HF_SaveController.thereIsCorruptedFile = true;
                        throw new Exception("Save data corrupted");
                    }
                    return HF_SaveDataContainer.ParseString(input);
                }
            }
        }
        catch (Exception)
        {
            HF_SaveDataContainer.RecreateFile(path);
            using (FileStream stream = new FileStream(path, FileMode.Open))
            {
                return HF_SaveDataContainer.ParseStream(stream);
            }
        }
    }

    public static HF_SaveDataContainer LoadAndDecrypt(string path)
    {
        try
        {
            using (FileStream fileStream = new FileStream(path, FileMode.Open))
            {
                // Remove drops the last six characters before the "profile" test, so the size cap
                // and the flagged failure below apply only to such paths.
                if (fileStream.Length > HF_Constants.MaxProfileFileLength && path.Remove(path.Length - 6).EndsWith("profile"))
                {
                    HF_SaveController.thereIsCorruptedFile = true;
                    throw new Exception("Save data corrupted");
                }
                using (StreamReader streamReader = new StreamReader(fileStream))
                {
                    string text = HF_SaveDataContainer.CheckAndRemoveHashsum(streamReader.ReadToEnd());
                    // For other paths a failed check leaves text null, and EncryptDecryptString
                    // then throws on its Length. Those paths also reach the catch, but without the
                    // corrupted flag.
                    if (text == null && path.Remove(path.Length - 6).EndsWith("profile"))
                    {
                        HF_SaveController.thereIsCorruptedFile = true;
                        throw new Exception("Save data corrupted");
                    }
                    return HF_SaveDataContainer.LoadFromText(HF_SaveDataContainer.EncryptDecryptString(text));
                }
            }
        }
        catch (Exception)
        {
            HF_SaveDataContainer.RecreateFile(path);
            using (FileStream stream = new FileStream(path, FileMode.Open))
            {
                return HF_SaveDataContainer.LoadFromText(HF_SaveDataContainer.EncryptDecryptStream(stream));
            }
        }
    }

    public static HF_SaveDataContainer LoadFromText(string text)
    {
        return HF_SaveDataContainer.ParseString(text);
    }

    /// <summary>
    /// File.Delete does not throw when the file is absent, so this also creates a missing file,
    /// leaving it empty.
    /// </summary>
    public static void RecreateFile(string path)
    {
        File.Delete(path);
        using (StreamWriter streamWriter = File.CreateText(path))
        {
            streamWriter.Close();
        }
    }

    /// <summary>
    /// Rewinds the stream, joins all lines without their line breaks, then XORs the result. It
    /// returns null when the stream cannot be read.
    /// </summary>
    public static string EncryptDecryptStream(Stream stream)
    {
        if (!stream.CanRead)
        {
            return null;
        }
        stream.Seek(0L, SeekOrigin.Begin);
        using (StreamReader streamReader = new StreamReader(stream))
        {
            string text = string.Empty;
            while (!streamReader.EndOfStream)
            {
                text += streamReader.ReadLine();
            }
            return HF_SaveDataContainer.EncryptDecryptString(text);
        }
    }

    /// <summary>
    /// XORs every character with one fixed constant, so applying it twice gives the original text
    /// back; the same method both encodes and decodes.
    /// </summary>
    public static string EncryptDecryptString(string input)
    {
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < input.Length; i++)
        {
            stringBuilder.Append((char)(input[i] ^ 0x81));
        }
        return stringBuilder.ToString();
    }

    public static string AddHashsum(string input)
    {
        if (input.Length > 0)
        {
            char c = input[0];
            for (int i = 1; i < input.Length; i++)
            {
                c ^= input[i];
            }
            input = input.Insert(0, c.ToString());
        }
        return input;
    }

    public static bool CheckHashsum(string input)
    {
        if (input.Length == 0)
        {
            return true;
        }
        char c = input[1];
        for (int i = 2; i < input.Length; i++)
        {
            c ^= input[i];
        }
        return c == input[0];
    }

    /// <summary>
    /// Returns the text without its first character when the check passes, empty text unchanged,
    /// and null on a mismatch; both loaders treat null as corruption.
    /// </summary>
    public static string CheckAndRemoveHashsum(string input)
    {
        if (input.Length == 0)
        {
            return input;
        }
        if (HF_SaveDataContainer.CheckHashsum(input))
        {
            return input.Remove(0, 1);
        }
        return null;
    }
}
