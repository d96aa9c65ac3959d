/*
 * Looks up localized texts by key and maintains the language text files they can come from.
 * GetText lowercases the key and tries the language's file on disk (ReadFromFile), then its
 * embedded resource (ReadResource), then both again for English, and finally returns the key
 * itself. The result is unescaped, then image-expanded or quote-encoded, then passed through
 * product-name substitution. Parsed files and file-existence checks are cached and re-checked
 * after Interval. On a small-business host these caches are per-uid dictionaries, which
 * InitSmallBusiness must create before ReadFromFile or ResetCache index them with
 * SmallBusiness.StaticUid. Parse turns "key=value" text into maps for every reader, while
 * WriteFile and UpdateFiles rebuild files in the English resource's order.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Management.Instrumentation;
using System.Text;
using System.Threading;
using System.Web;


using quaravan.Core.App;
using quaravan.Core.Log;
using quaravan.Core.Properties;
using quaravan.ToolBox.Cloud;
using quaravan.ToolBox.Misc;


namespace quaravan.Core.Misc
{
  /// <summary>
  /// Methoden des Libraries 
  /// </summary>
  public sealed class Text
  {
    /// <summary>
    /// Fixed language set used by CheckLanguages and GetTextFiles, and as the starting list of
    /// GetAvailableLanguages.
    /// </summary>
    private static Lang[] AvailableLanguages = new Lang[] { Languages.Deutsch, Languages.English, Languages.Spanish, Languages.Hungarian, Languages.Italian, Languages.Nederlands, Languages.French };
    /// <summary>
    /// Parsed embedded resources per language code; ReadResource fills it lazily and nothing here
    /// ever clears it, not even ResetCache.
    /// </summary>
    private static Map<string, Map<string, string>> resources = new Map<string, Map<string, string>>();
    /// <summary>
    /// Parsed disk files per language for hosts that are not small-business hosts; lastRead holds
    /// when each one was parsed, and ResetCache replaces both.
    /// </summary>
    private static Map<string, Map<string, string>> fromFiles = new Map<string, Map<string, string>>();
    private static Map<string, DateTime> lastRead = new Map<string, DateTime>();
    /// <summary>
    /// Cached File.Exists result per full filename; fileExistsCacheTime holds when it was checked,
    /// so the disk is probed at most once per Interval.
    /// </summary>
    private static ConcurrentDictionary<string, bool> fileExistsCache = new ConcurrentDictionary<string, bool>();
    private static ConcurrentDictionary<string, DateTime> fileExistsCacheTime = new ConcurrentDictionary<string, DateTime>();
    /// <summary>
    /// The same four caches, one set per small-business uid; ReadFromFile and ResetCache index them
    /// directly, so the uid must first be added by InitSmallBusiness.
    /// </summary>
    private static ConcurrentDictionary<string, Map<string, Map<string, string>>> fromFilesSmallBusiness = new ConcurrentDictionary<string, Map<string, Map<string, string>>>();
    private static ConcurrentDictionary<string, Map<string, DateTime>> lastReadSmallBusiness = new ConcurrentDictionary<string, Map<string, DateTime>>();
    private static ConcurrentDictionary<string, ConcurrentDictionary<string, bool>> fileExistsCacheSmallBusiness = new ConcurrentDictionary<string, ConcurrentDictionary<string, bool>>();
    private static ConcurrentDictionary<string, ConcurrentDictionary<string, DateTime>> fileExistsCacheTimeSmallBusiness = new ConcurrentDictionary<string, ConcurrentDictionary<string, DateTime>>();

    //--------------------------------------------------------------------------

    static TimeSpan Interval = Config.CloudMode ? TimeSpan.MaxValue : new TimeSpan(0, 5, 0);    // maximal alle 5 Minunten von den Files lesen


    //--------------------------------------------------------------------------

    public static void InitSmallBusiness(string uid = null)
    {
      // With a uid only that tenant's caches are created; with null, one set is created for each
      // entry of CloudManager.StartupInfo.SmallBusinessDatas. TryAdd leaves existing sets
      // untouched, so calling this again does not clear them.
      if (uid != null)
      {
        fromFilesSmallBusiness.TryAdd(uid, new Map<string, Map<string, string>>());
        lastReadSmallBusiness.TryAdd(uid, new Map<string, DateTime>());
        fileExistsCacheSmallBusiness.TryAdd(uid, new ConcurrentDictionary<string, bool>());
        fileExistsCacheTimeSmallBusiness.TryAdd(uid, new ConcurrentDictionary<string, DateTime>());
      }
      else
      {
        foreach (var tSmallBusiness in CloudManager.StartupInfo.SmallBusinessDatas)
        {
          fromFilesSmallBusiness.TryAdd(tSmallBusiness.Uid, new Map<string, Map<string, string>>());
          lastReadSmallBusiness.TryAdd(tSmallBusiness.Uid, new Map<string, DateTime>());
          fileExistsCacheSmallBusiness.TryAdd(tSmallBusiness.Uid, new ConcurrentDictionary<string, bool>());
          fileExistsCacheTimeSmallBusiness.TryAdd(tSmallBusiness.Uid, new ConcurrentDictionary<string, DateTime>());
        }
      }

    }

    

    //--------------------------------------------------------------------------
    private Text() { }

    //--------------------------------------------------------------------------
    /// <summary>
    /// Prüfen, ob es Fehler in den einzelnen Sprachdateien gibt und diese ev. in einen gewünschten Pfad (zur Nachbearbeitung) extrahieren
    /// </summary>
    /// <param name="targetDir">Ziel Ordner, z.B. "c:\temp\"</param>
    public static void CheckLanguages(string targetDir)
    {
      // Collects the parsed embedded resource of each language so every pair can be compared
      // below.
      Map<Lang, Map<string, string>> all = new Map<Lang, Map<string, string>>();
      bool ok = true;
      int keycount = 0;
      int errcount = 0;
      foreach (Lang lang in AvailableLanguages)
      {
        // Resource names use underscores, so a code such as "de-AT" is looked up as "lang_de_AT".
        string sLang = i18n.ResourceManager.GetString("lang_" + ((string)lang).Replace("-", "_"));
        if (!string.IsNullOrEmpty(sLang))
        {
          var d = Parse(sLang);
          all.Add(lang, d);
        }
        else
        {
          // The language is left out of `all` and the final summary is logged as an error.
          Logger.System().Error("Language error. Can't find resource lang_" + lang);
          ok = false;
        }
      }

      if (!string.IsNullOrEmpty(targetDir) && !Directory.Exists(targetDir))
        Directory.CreateDirectory(targetDir);


      // Every ordered pair is compared, so a key present only in A is reported when A is lang1;
      // with the seven fixed languages that makes 42 comparisons.
      foreach (Lang lang1 in AvailableLanguages)
      {
        foreach (Lang lang2 in AvailableLanguages)
        {
          if (lang1 == lang2) continue;

          Dictionary<string, string> Lang1 = all[lang1];
          Dictionary<string, string> Lang2 = all[lang2];
          // Ensures the "Comparing" header is logged once per pair, just before its first
          // mismatch.
          bool first = true;

          foreach (string key in Lang1.Keys)
          {
            // Counts each key of lang1 once per pair, so the total in the final log is summed over
            // all 42 comparisons, not the number of distinct keys.
            keycount += 1;
            if (!Lang2.ContainsKey(key))
            {
              ok = false;
              if (first)
              {
                Logger.System().Info("-------------------------------------------");
                Logger.System().Info("Comparing " + (string)lang1 + " with " + (string)lang2);
                first = false;
              }

              // Wenn das Kriterium nur in einer der beiden Sprachen nicht auftritt, dann kann man davon ausgehen dass wir hier in Deutsch, Englisch reden.
              if (lang1 == Languages.Deutsch && lang2 == Languages.English || lang1 == Languages.English && lang2 == Languages.Deutsch)
              {
                // German/English gaps are always logged as errors with a five-second pause each.
                // Other pairs show only their first ten warnings and then one notice at errcount
                // 10. Because errcount also rises for German/English gaps, those use up the
                // ten-warning budget too.
                Logger.System().Error("Language mismatch. Key='" + key + "'\t only found in " + (string)lang1 + " but not in " + (string)lang2);
                Thread.Sleep(5000);
              }
              else if (errcount < 10)
              {
                Logger.System().Warning("Language mismatch. Key='" + key + "'\t only found in " + (string)lang1 + " but not in " + (string)lang2);
              }
              else if (errcount == 10)
              {
                Logger.System().Warning("Language mismatch. Only the first 10 mismatches are shown ... ");
              }
              errcount++;

              if (!string.IsNullOrEmpty(targetDir))
              {
                // The missing key is appended with lang1's value to lang_<lang1>.txt in targetDir.
                // A key missing from three other languages is written three times, and repeated
                // runs keep appending to the same file.
                File.AppendAllText(Path.Combine(targetDir, "lang_" + lang1 + ".txt"), key + "=" + Lang1[key] + Environment.NewLine);
              }
            }
          }
        }
      }
      // ok stays true only when every resource was found and no key was missing from any other
      // language.
      if (ok) Logger.System().Info("Language files checked. (Total number: " + keycount + ")");
      else Logger.System().Error("Language files checked. (" + errcount + " errors found)");
    }

    //--------------------------------------------------------------------------

    public static void ResetCache()
    {
      // A small-business host resets only the current tenant's caches; other hosts reset the
      // global disk caches. Fresh instances are assigned rather than cleared, and the resource
      // cache is kept.
      if (CloudManager.StartupInfo.IsSmallBusinessHost)
      {
        fromFilesSmallBusiness[SmallBusiness.StaticUid] = new Map<string, Map<string, string>>();
        lastReadSmallBusiness[SmallBusiness.StaticUid] = new Map<string, DateTime>();
        fileExistsCacheSmallBusiness[SmallBusiness.StaticUid] = new ConcurrentDictionary<string, bool>();
        fileExistsCacheTimeSmallBusiness[SmallBusiness.StaticUid] = new ConcurrentDictionary<string, DateTime>();
      }
      else
      {
        fromFiles = new Map<string, Map<string, string>>();
        lastRead = new Map<string, DateTime>();
        fileExistsCache = new ConcurrentDictionary<string, bool>();
        fileExistsCacheTime = new ConcurrentDictionary<string, DateTime>();
      }
    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// Lesen eines Textes aus der cachedTextsFiles und bei Bedarf auch neu einlesen
    /// </summary>
    private static string ReadFromFile(string key, Lang language)
    {
      // Starts empty, so a missing or empty file yields string.Empty and GetText falls back to the
      // resource.
      Map<string, string> DataTexts = new Map<string, string>();
      // LanguageDirectory is concatenated directly, so it must end with a path separator.
      string filename = Application.LanguageDirectory + "lang_" + (string)language + ".txt";
      bool exists;
      if (CloudManager.StartupInfo.IsSmallBusinessHost)
      {
        // The existence check is redone when the filename was never checked or its last check is
        // older than Interval. In cloud mode Interval is TimeSpan.MaxValue, so the first result
        // holds until ResetCache.
        if (!fileExistsCacheSmallBusiness[SmallBusiness.StaticUid].ContainsKey(filename) || 
            fileExistsCacheTimeSmallBusiness[SmallBusiness.StaticUid].ContainsKey(filename) && DateTime.Now - fileExistsCacheTimeSmallBusiness[SmallBusiness.StaticUid][filename] > Interval)
        {
          exists = File.Exists(filename);
          fileExistsCacheSmallBusiness[SmallBusiness.StaticUid][filename] = exists;
          fileExistsCacheTimeSmallBusiness[SmallBusiness.StaticUid][filename] = DateTime.Now;
        }
        else
        {
          exists = fileExistsCacheSmallBusiness[SmallBusiness.StaticUid][filename];
        }
      }
      else
      {
        // Same existence caching as above, using the global caches.
        if (!fileExistsCache.ContainsKey(filename) ||
            fileExistsCacheTime.ContainsKey(filename) && DateTime.Now - fileExistsCacheTime[filename] > Interval)
        {
          exists = File.Exists(filename);
          fileExistsCache[filename] = exists;
          fileExistsCacheTime[filename] = DateTime.Now;
        }
        else
        {
          exists = fileExistsCache[filename];
        }

      }
      if (exists)
      {
        if (CloudManager.StartupInfo.IsSmallBusinessHost)
        {
          // Re-parses when the language was never cached or its last parse is older than Interval.
          // With the five-minute interval, a file parsed at minute 0 is read again on the first
          // lookup after minute 5.
          if (!fromFilesSmallBusiness[SmallBusiness.StaticUid].ContainsKey(language) ||
              lastReadSmallBusiness[SmallBusiness.StaticUid].ContainsKey(language) && DateTime.Now - lastReadSmallBusiness[SmallBusiness.StaticUid][language] > Interval)
          {
            string text = File.ReadAllText(filename, Encoding.UTF8);
            // An empty file stores neither map nor timestamp, so it is read again on every lookup
            // until it gets content.
            if (!string.IsNullOrEmpty(text))
            {
              DataTexts = Parse(text);
              if (fromFilesSmallBusiness[SmallBusiness.StaticUid].ContainsKey(language))
                fromFilesSmallBusiness[SmallBusiness.StaticUid][language] = DataTexts;
              else
                fromFilesSmallBusiness[SmallBusiness.StaticUid].Add(language, DataTexts);
              if (lastReadSmallBusiness[SmallBusiness.StaticUid].ContainsKey(language))
                lastReadSmallBusiness[SmallBusiness.StaticUid][language] = DateTime.Now;
              else
                lastReadSmallBusiness[SmallBusiness.StaticUid].Add(language, DateTime.Now);
            }
          }
          else
            DataTexts = fromFilesSmallBusiness[SmallBusiness.StaticUid][language];
        }
        else
        {
          // Same re-read rule as above, using the global caches.
          if (!fromFiles.ContainsKey(language) ||
              lastRead.ContainsKey(language) && DateTime.Now - lastRead[language] > Interval)
          {
            string text = File.ReadAllText(filename, Encoding.UTF8);
            if (!string.IsNullOrEmpty(text))
            {
              DataTexts = Parse(text);
              if (fromFiles.ContainsKey(language))
                fromFiles[language] = DataTexts;
              else
                fromFiles.Add(language, DataTexts);
              if (lastRead.ContainsKey(language))
                lastRead[language] = DateTime.Now;
              else
                lastRead.Add(language, DateTime.Now);
            }
          }
          else
            DataTexts = fromFiles[language];
        }
        
      }
      // A key missing from the file gives string.Empty, which GetText treats as "not found".
      return DataTexts.ContainsKey(key) ? DataTexts[key] : string.Empty;
    }

    //--------------------------------------------------------------------------
    private static string ReadResource(string key, Lang language)
    {
      // Unlike file texts, a parsed resource is cached with no expiry.
      Map<string, string> DataTexts;

      if (resources.ContainsKey(language))
      {
        DataTexts = resources[language];
      }
      else
      {
        // Same underscore naming as CheckLanguages, e.g. "de-AT" becomes "lang_de_AT".
        string sLang = i18n.ResourceManager.GetString("lang_" + ((string)language).Replace("-", "_"));
        if (!string.IsNullOrEmpty(sLang))
        {
          DataTexts = Parse(sLang);
          // Map is used as a Dictionary elsewhere, so Add would throw if the language were already
          // present; the guard avoids that.
          if (!resources.ContainsKey(language))
            resources.Add(language, DataTexts);
        }
        else
          DataTexts = new Map<string, string>();
      }
      return DataTexts.ContainsKey(key) ? DataTexts[key] : string.Empty;
    }

    //--------------------------------------------------------------------------
    private static Map<string, string> Parse(string text)
    {
      Map<string, string> result = new Map<string, string>();
      if (!string.IsNullOrEmpty(text))
      {
        // Splits on each character of Environment.NewLine and drops empty pieces, so blank lines
        // disappear and CRLF lines leave no empty entries.
        string[] TextLine = text.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

        foreach (string line in TextLine)
        {
          // Lines starting with '#' are comments, and lines without '=' are skipped.
          if (!(line.StartsWith("#")) && (line.IndexOf("=") != -1))
          {
            // Only the first '=' separates key and value, so values may themselves contain '='.
            int pos = line.IndexOf("=");
            string key = line.Substring(0, pos).Trim();
            string value = line.Substring(pos + 1).Trim();
            // A "[n]" suffix is a length limit: "title[20]=Some long text" gives key "title" with
            // the value cut to 20 characters. A zero or non-numeric n strips the suffix but keeps
            // the full value.
            if (key.EndsWith("]"))
            {
              int from = key.IndexOf("[");
              int to = key.IndexOf("]");
              if (from > -1 && to > from)
              {
                int max = 0;
                int.TryParse(key.Substring(from + 1, to - from - 1), out max);
                key = key.Substring(0, from);
                value = max > 0 && value.Length > max ? value.Substring(0, max) : value;
              }
            }
            // A key that appears again overwrites the earlier value.
            if (result.ContainsKey(key))
              result[key] = value;
            else
              result.Add(key, value);
          }
        }
      }
      return result;
    }



    private static string ParseImages(string text, Lang language)
    {
      bool finish = false;
      do
      {
        int posStart = text.IndexOf("{{{PNG}") + "{{{PNG}".Length;
        int posEnd = text.IndexOf("}}}", posStart);
        if (posEnd > posStart)
        {
          string code = text.Substring(posStart, posEnd - posStart);
          // Without "@@@" there is only one part, so the link text stays empty.
          string[] codepart = code.Split(new string[] { "@@@" }, StringSplitOptions.None);
          string file = "/images/help/" + codepart[0] + "_" + language + ".png";
          if (!File.Exists("../etc/html" + file))
            file = "/images/help/" + codepart[0] + "_en.png";
          string name = "";
          if (codepart.Length > 1)
            name = codepart[1];

          code = "<a class='helpLink' href='" + file + "' target='_blank'>" + name + "</a>";
          posStart = posStart - "{{{PNG}".Length;
          posEnd = posEnd + "}}}".Length;
          text = text.Substring(0, posStart) + code + text.Substring(posEnd, text.Length - posEnd);
        }
        else
          finish = true;
      } while (!finish);
      return text;
    }

    //--------------------------------------------------------------------------
    public static List<string> GetTextFiles()
    {
      // Lists only the fixed languages that have a file, as bare file names; other lang_*.txt
      // files in the directory are not returned.
      List<string> ret = new List<string>();
      foreach (Lang lang in GetAvailableLanguagesWithoutCheck())
      {
        string filename = Application.LanguageDirectory + "lang_" + (string)lang + ".txt";
        if (File.Exists(filename))
          ret.Add(Path.GetFileName(filename));
      }

      return ret;
    }

    //--------------------------------------------------------------------------
    public static string GetText(string key)
    {
      // Uses the configured language, which may be Auto.
      return GetText(key, Config.Language);
    }

    //--------------------------------------------------------------------------
    public static string GetText(string key, Lang language)
    {
      // Auto takes the two-letter prefix of the current culture, so "de-AT" becomes "de".
      if (language == Languages.Auto) language = CultureInfo.CurrentCulture.Name.Substring(0, 2);

      // Keys are lowercased here but Parse keeps their case, so keys in files and resources must
      // be lowercase to be found.
      key = key.ToLower();
      // Lookup order is the language's file, then its resource, then the English file and the
      // English resource. An empty value counts as missing and falls through.
      string value = ReadFromFile(key, language);
      if (string.IsNullOrEmpty(value))
      {
        value = ReadResource(key, language);
        if (string.IsNullOrEmpty(value) && language != Languages.English)
        {
          language = Languages.English;
          value = ReadFromFile(key, language);
          if (string.IsNullOrEmpty(value))
            value = ReadResource(key, language);
        }
      }
      // An unknown key comes back as the lowercased key itself.
      if (string.IsNullOrEmpty(value))
        return key;

      // Stored texts hold escape sequences written out as backslash pairs, such as \n; these
      // become the real control characters.
      var ret = value.Replace("\\n", "\n").Replace("\\r", "\r").Replace("\\t", "\t").Replace("\\b", "\b").Replace("\\f", "\f");
      // The three branches are exclusive. Image markers are expanded without quote encoding, and a
      // "####" prefix marks raw text that is only stripped. All other texts get their quotes
      // turned into HTML entities. The image lookup uses the language after any English fallback.
      if (ret.Contains("{{{"))
        ret = ParseImages(ret, language);
      else if (ret.StartsWith("####"))
        ret = ret.Substring("####".Length);
      else
        ret = ret.Replace("'", "&apos;").Replace("\"", "&quot;");

      // Product-name substitution runs last, so it applies to all three branches.
      ret = GetRightProductText(ret);

      return ret;
    }

    /// <summary>
    /// Rewrites product-name keywords for the running product. For two product names the keyword
    /// spellings are replaced by that product's name and a company word is removed. For any other
    /// product, one of those product names is turned back into the keyword.
    /// </summary>
    private static string GetRightProductText(string textValue)
    {

      string textValueCopy = textValue;
      if (ApplicationInfo.Product.Name == "MOPS")
      {

        List<string> keywords = new List<string>();
        // Keywords to replace with MOPS
        keywords.Add("BRIRITO");
        keywords.Add("BRIRITO");
        keywords.Add("bririTo");
        keywords.Add("bririTo");
        keywords.Add("bririto");
        keywords.Add("bririto");

        foreach (string keyword in keywords)
        {
          // Replace is case-sensitive, so each spelling variant needs its own entry.
          textValueCopy = textValueCopy.Replace(keyword, "MOPS");

        }

        // Remove Solvimex alone
        textValueCopy = textValueCopy.Replace(" Solvimex ", " ");
        // The space-surrounded form is replaced first, so "a W b" keeps one space as "a b"; the
        // next passes handle the word at the start of the text or next to punctuation.
        textValueCopy = textValueCopy.Replace("Solvimex ", "");
        textValueCopy = textValueCopy.Replace("Solvimex", "");
      }
      else if (ApplicationInfo.Product.Name == "talleZo")
      {

        List<string> keywords = new List<string>();
        // Keywords to replace with doc.Q
        keywords.Add("BRIRITO");
        keywords.Add("BRIRITO");
        keywords.Add("bririTo");
        keywords.Add("bririTo");
        keywords.Add("bririto");
        keywords.Add("bririto");

        foreach (string keyword in keywords)
        {
          textValueCopy = textValueCopy.Replace(keyword, "doc.Q");

        }

        // Remove Solvimex alone
        textValueCopy = textValueCopy.Replace(" Solvimex ", " ");
        // Same removal order as in the branch above.
        textValueCopy = textValueCopy.Replace("Solvimex ", "");
        textValueCopy = textValueCopy.Replace("Solvimex", "");
      }
      else
      {
        // Reverse mapping for every other product name.
        textValueCopy = textValueCopy.Replace("MOPS", "bririTo");
      }

      return textValueCopy;
    }
    
    //--------------------------------------------------------------------------
    public static string GetTextReport(string key, Lang language)
    {
      // Undoes the quote entities for plain-text report output; the same entities already present
      // in raw "####" or image texts are decoded as well.
      return GetText(key, language).Replace("&apos;", "'").Replace("&quot;", "\"");
    }

    //--------------------------------------------------------------------------
    public static string GetTextEwb(string key)
    {
      // Uses the configured language, as GetText(key) does.
      return GetTextEwb(key, Config.Language);
    }

    //--------------------------------------------------------------------------
    public static string GetTextEwb(string key, Lang language)
    {
      // Also encodes angle brackets. Ampersands are left alone, so the quote entities GetText
      // already added are not encoded twice.
      string ret = GetText(key, language);
      if (!string.IsNullOrEmpty(ret))
        ret = ret.Replace("'", "&apos;").Replace("\"", "&quot;").Replace("<", "&lt;").Replace(">", "&gt;");
      return ret;
    }
    //--------------------------------------------------------------------------
    /// <summary>
    /// Liefert die Sprachen, die im Gesamtsystem nativ unterstützt werden
    /// </summary>
    /// <returns>Dropdownlisten der Sprachen, wobei der Key die Sprache ist (z.B. de) und der Value der Anzeigetext ist: Deutsch (German)</returns>
    public static Map<Lang, string> GetSupportedLanguages()
    {
      Map<Lang, string> langs = new Map<Lang, string>();
      // Display text is the native name for English and "native - English name" otherwise. An
      // unknown code throws CultureNotFoundException, which is swallowed so the raw code is shown.
      foreach (Lang item in Languages.GetAll())
      {
        string text = (string)item;
        try
        {
          CultureInfo culture = CultureInfo.GetCultureInfo((string)item);


          text = item == Languages.English ? culture.NativeName : string.Format("{0} - {1}", culture.NativeName, culture.EnglishName);
        }
        catch
        {
        }
        langs.Add(item, text);
      }
      return langs;

    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// Liefert die Sprachen übergeben Sprachen - Key ist die Sprache, z.B. de, Value der Anzeintext: Deutsch - German
    /// </summary>
    public static Map<Lang, string> GetAvailableLanguages()
    {
      // Starts from the fixed languages and adds every further code found as a lang_*.txt file.
      List<Lang> operationLanguages = new List<Lang>();
      foreach (var item in AvailableLanguages)
      {
        operationLanguages.Add(item);
      }

      if (Directory.Exists(Application.LanguageDirectory))
      {
        string[] files = Directory.GetFiles(Application.LanguageDirectory, "lang_*.txt");
        foreach (string filename in files)
        {
          // "lang_pt-BR.txt" gives "pt-br" because the name is lowercased; Contains relies on Lang
          // equality to skip codes already listed.
          Lang code = Path.GetFileNameWithoutExtension(filename).ToLower().Replace("lang_", "").Replace(".txt", "");
          if (!operationLanguages.Contains(code))
            operationLanguages.Add(code);
        }
      }

      Map<Lang, string> ret = new Map<Lang, string>();

      foreach (var item in operationLanguages)
      {
        string text = (string)item;
        try
        {
          CultureInfo culture = CultureInfo.GetCultureInfo((string)item);
          string nativeName = culture.NativeName;
          // Capitalizes the first letter, e.g. "español" becomes "Español"; the English branch
          // still uses the uncapitalized native name.
          nativeName = char.ToUpper(nativeName[0]) + nativeName.Substring(1);

          text = item == Languages.English ? culture.NativeName : string.Format("{0} - {1}", nativeName, culture.EnglishName);

        }
        catch
        {
        }
        ret.Add(item, text);
      }
      return ret;

    }

    //--------------------------------------------------------------------------
    /// <summary>
    /// Liefert alle verfügbaren Sprachen anhand der im System vordefinierten Sprachen.
    /// Wird zum Überprüfen der Sprachen verwendet. Auch hier erfolgt kein Test der im Verzeichnis /so/languages existierenden Sprachen.
    /// </summary>
    public static Lang[] GetAvailableLanguagesWithoutCheck()
    {
      // Returns the static array itself, not a copy.
      return AvailableLanguages;
    }
    //--------------------------------------------------------------------------
    public static string WriteFile(Lang lang)
    {
      // Rebuilds lang_<lang>.txt with the English resource as the template for key order, comments
      // and blank lines. An existing translation from the file stays active. Otherwise the
      // embedded translation for lang is written with a leading '#', and a key without either
      // keeps its English line with a leading '#'. Lines matching the product's ignore list are
      // dropped.
      if (!Directory.Exists(Application.LanguageDirectory))
        Directory.CreateDirectory(Application.LanguageDirectory);
      System.Resources.ResourceManager resource = i18n.ResourceManager;
      string resourceEN = i18n.lang_en;
      bool emptyLine = false;

      // The ignore list is an embedded resource; only the section for the current product is used.
      string textignore = Resources.textignore;
      Dictionary<string, List<string>> ignoreElements = getIgnoreElements(ApplicationInfo.Product.Name, textignore);

      Dictionary<string, string> currentText = new Dictionary<string, string>();

      string filename = Application.LanguageDirectory + "lang_" + (string)lang + ".txt";
      if (File.Exists(filename))
      {
        // Values read back here were already cut to their "[n]" limit by Parse.
        currentText = Parse(File.ReadAllText(filename, Encoding.UTF8));
      }

      // A language without a resource gets a null string from GetString, which Parse turns into an
      // empty map.
      Map<string, string> newValues = Parse(resource.GetString("lang_" + ((string)lang).Replace("-", "_")));

      StringBuilder sb = new StringBuilder();

      try
      {
        // Header with the English culture name; an unknown code throws, which is swallowed so the
        // file has no header.
        sb.AppendLine("### " + CultureInfo.GetCultureInfo((string)lang).EnglishName);
      }
      catch
      {
      }


      if (!string.IsNullOrEmpty(resourceEN))
      {
        // Normalizes line ends so the split below yields clean lines.
        resourceEN = resourceEN.Replace(Environment.NewLine.ToString(), "\n");

        foreach (string line in resourceEN.Split("\n".ToCharArray()))
        {
          if (line.StartsWith("#"))
          {
            // The comment line is checked as a value only, since the key is null; kept comments
            // get an extra '#', so "# x" becomes "## x".
            if (allowedKeyValue(null, line, ignoreElements))
            {
              sb.Append("#" + line);
              sb.Append(Environment.NewLine);
              emptyLine = false;
            }
          }
          else if (!string.IsNullOrEmpty(line))
          {
            string EQ = "=";
            // The key is the text before the first '='. A "[n]" limit is split off into appendix
            // and written back after the key, so it survives the rewrite while matching the
            // stripped keys from Parse.
            string key = line.Split(EQ.ToCharArray())[0].Trim();
            string appendix = string.Empty;
            if (key.Contains("["))
            {
              appendix = key.Substring(key.IndexOf("["));
              key = key.Substring(0, key.IndexOf("["));
            }
            if (currentText.ContainsKey(key))
            {
              if (allowedKeyValue(key, currentText[key], ignoreElements))
              {
                sb.Append(key + appendix + EQ + currentText[key]);
                sb.Append(Environment.NewLine);
                emptyLine = false;
              }
            }
            else if (newValues.ContainsKey(key))
            {
              if (allowedKeyValue(key, newValues[key], ignoreElements))
              {
                sb.Append("#" + key + appendix + EQ + newValues[key]);
                sb.Append(Environment.NewLine);
                emptyLine = false;
              }
            }
            else
            {
              // This overload splits the whole line on '='; a line without '=' is rejected and
              // dropped.
              if (allowedKeyValue(line, ignoreElements))
              {
                sb.Append("#" + line);
                sb.Append(Environment.NewLine);
                emptyLine = false;
              }
            }
          }
          else if (!emptyLine)
          {
            sb.Append(Environment.NewLine);
            emptyLine = true;
          }

        }
      }

      // Overwrites the whole file; translations for keys missing from the English template are not
      // written.
      File.WriteAllText(filename, sb.ToString(), Encoding.UTF8);
      return Path.GetFullPath(filename);
    }

    /// <summary>
    /// Reads the ignore list. "//" lines are skipped, and a line containing '#' sets the current
    /// product heading. A line starting with '-' names the section ("keys" or "values"),
    /// lowercased. Other lines are entries for that section. Example: "# Prod", "- Keys", "help_*"
    /// adds "help_*" to the keys list when product is "Prod".
    /// </summary>
    public static Dictionary<string, List<string>> getIgnoreElements(string product, string allElements)
    {
      // Only "\r\n" separates lines, so an LF-only resource would be read as one entry.
      string[] array = allElements.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

      string productHead = null;
      string supplement = null;

      Dictionary<string, List<string>> ignoreElements = new Dictionary<string, List<string>>();
      ignoreElements.Add("keys", new List<string>());
      ignoreElements.Add("values", new List<string>());

      foreach (string entry in array)
      {
        if (!entry.StartsWith("//"))
        {
          if (entry.Contains("#"))
          {
            productHead = entry.Trim(new char[] { ' ', '#' });
          }
          else if (entry.StartsWith("-"))
          {
            // Section lines compare the heading case-sensitively, while entry lines below compare
            // it case-insensitively.
            if (productHead == product)
            { 
              supplement = entry.Trim(new char[] { ' ', '-' }).ToLower();
            }
          }
          else
          {
            if (productHead.ToLower() == product.ToLower())
            {
              ignoreElements[supplement].Add(entry);
            }
          }
        }
      }

      return ignoreElements;
    }

    public static bool allowedKeyValue(string line, Dictionary<string, List<string>> ignoreElements)
    {
      // With more than two parts the value pieces are joined without '=', so "a=b=c" is checked as
      // key "a" and value "bc".
      string[] splitted = line.Split('=');
      int parts = splitted.Length;

      string trimmedValue = "";
      
      if (parts < 2)
      {
        return false;
      }
      else if (parts == 2)
      {
        return allowedKeyValue(splitted[0], splitted[1], ignoreElements);
      }
      else
      {
        for (int i = 1; parts > i; i++)
        {
          trimmedValue += splitted[i]; 
        }

        return allowedKeyValue(splitted[0], trimmedValue, ignoreElements);
      }
    }

    /// <summary>
    /// Key patterns: "*x*" rejects keys containing x, "*x" rejects keys ending with x, and "x*"
    /// rejects keys starting with x. Any other entry must match exactly. Example: "help_*" rejects
    /// "help_title". All comparisons are case-sensitive.
    /// </summary>
    public static bool allowedKeyValue(string key, string value, Dictionary<string, List<string>> ignoreElements)
    {
      if (key != null)
      {
        foreach (string ignoreKeyEntry in ignoreElements["keys"])
        {
          if (ignoreKeyEntry.StartsWith("*") && ignoreKeyEntry.EndsWith("*"))
          {
            if (key.Contains(ignoreKeyEntry.Trim(new char[] { '*' })))
            {
              return false;
            }
          }
          else if (ignoreKeyEntry.StartsWith("*"))
          {
            if (key.EndsWith(ignoreKeyEntry.Trim(new char[] { '*' })))
            {
              return false;
            }
          }
          else if (ignoreKeyEntry.EndsWith("*"))
          {
            if (key.StartsWith(ignoreKeyEntry.Trim(new char[] { '*' })))
            {
              return false;
            }
          }
          else
          {
            if (key == ignoreKeyEntry)
            {
              return false;
            }
          }
        }
      }
      // Any value that contains one of the listed value entries is rejected, even when its key
      // passed.
      foreach (string ignoreValueEntry in ignoreElements["values"])
      {
        if (value.Contains(ignoreValueEntry))
        {
          return false;
        }
      }
      return true;
    }

    //--------------------------------------------------------------------------
    public static void UpdateFiles()
    {
      // Runs the same rebuild as WriteFile for every lang_*.txt already present, but without
      // header, ignore filtering or collapsing of blank lines; every template line keeps its own
      // line end.
      if (Directory.Exists(Application.LanguageDirectory))
      {
        System.Resources.ResourceManager resource = i18n.ResourceManager;
        string resourceEN = i18n.lang_en;

        string[] files = Directory.GetFiles(Application.LanguageDirectory, "lang_*.txt");
        foreach (string filename in files)
        {
          // The code is lowercased, so the file is rewritten under its lowercased name.
          Lang lang = Path.GetFileNameWithoutExtension(filename).ToLower().Replace("lang_", "").Replace(".txt", "");

          try
          {
            Map<string, string> currentText = new Map<string, string>();

            string cacheFilename = Application.LanguageDirectory + "lang_" + (string)lang + ".txt";
            if (File.Exists(cacheFilename))
            {
              currentText = Parse(File.ReadAllText(cacheFilename, Encoding.UTF8));
            }

            Map<string, string> newValues = Parse(resource.GetString("lang_" + ((string)lang).Replace("-", "_")));

            StringBuilder sb = new StringBuilder();
            if (!string.IsNullOrEmpty(resourceEN))
            {
              string EQ = "=";
              // Only the first iteration changes anything; later ones find no CRLF left.
              resourceEN = resourceEN.Replace(Environment.NewLine.ToString(), "\n");

              foreach (string line in resourceEN.Split("\n".ToCharArray()))
              {
                if (line.StartsWith("#"))
                {
                  // Comment lines get an extra '#', as in WriteFile.
                  sb.Append("#" + line);
                }
                else if (!string.IsNullOrEmpty(line))
                {
                  string key = line.Split(EQ.ToCharArray())[0].Trim();
                  string appendix = string.Empty;
                  if (key.Contains("["))
                  {
                    appendix = key.Substring(key.IndexOf("["));
                    key = key.Substring(0, key.IndexOf("["));
                  }
                  if (currentText.ContainsKey(key))
                  {
                    sb.Append(key + appendix + EQ + currentText[key]);
                  }
                  else if (newValues.ContainsKey(key))
                  {
                    sb.Append("#" + key + appendix + EQ + newValues[key]);
                  }
                  else
                  {
                    sb.Append("#" + line);
                  }
                }
                sb.Append(Environment.NewLine);
              }
            }
            // Overwrites the file; an exception for one file is logged below and the loop moves on
            // to the next.
            File.WriteAllText(cacheFilename, sb.ToString(), Encoding.UTF8);
          }
          catch (Exception ex)
          {
            Logger.General().Error(null, ex);
          }
        }
      }
    }
  }
}
