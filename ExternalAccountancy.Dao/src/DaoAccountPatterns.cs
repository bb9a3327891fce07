/*
 * Turns an XML pattern file into objects that describe how imported documents are booked. Load
 * decodes the bytes as UTF-8, parses them and passes each child of main/header/patterns to Create.
 * Create yields one DaoAccountPatterns per comma-separated numeration code, each filled by the
 * three constructors from the positions, registers and wpisksiegi children. Load keys the results
 * by numeration code, optionally keeping only patterns whose OPIS matches a given description. The
 * constructors read attributes with GetNamedItem(...).Value, so every attribute they read must
 * exist, or a NullReferenceException follows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Xml;
using ExternalAccountancy.Dao.Common;
using FirebirdSql.Data.FirebirdClient;

namespace ExternalAccountancy.Dao
{
    /// <summary>
    /// Import wzorcow KSH
    /// </summary>
    public class DaoAccountPatternOption
    {
        public string OperationDescription;
        public string AccountWn;
        public string AccountMa;
        public int AmountType;
        public int UseWithAmount;
        public bool ChangeSign;
        public int UseForContactType;
        public int GenerateSettlement;
        public int SettleOperationDate;
        public int SettlePaymentDate;
        public Dictionary<string, string> Markers;
        public int MarkersRule;
        public int PositionType;
        public string PositionCode;
       
        /// <summary>
        /// Reads one child of the positions element. Integer attributes go through Convert.ToInt32,
        /// and CHANGE_SIGN goes through Convert.ToBoolean, which takes True or False in any letter
        /// case. An empty or malformed value throws FormatException, except for the two settle
        /// dates and POS_TYPE, which have defaults.
        /// </summary>
        public DaoAccountPatternOption(XmlNode node)
        {
            Markers = new Dictionary<string, string>();
            OperationDescription = node.Attributes.GetNamedItem("OPERATION_DESC").Value;
            AccountWn = node.Attributes.GetNamedItem("ACCOUNT_WN").Value;
            AccountMa = node.Attributes.GetNamedItem("ACCOUNT_MA").Value;
            AmountType = Convert.ToInt32(node.Attributes.GetNamedItem("AMOUNT_TYPE").Value);
            UseWithAmount = Convert.ToInt32(node.Attributes.GetNamedItem("USE_WITH_AMOUNT").Value);
            ChangeSign = Convert.ToBoolean(node.Attributes.GetNamedItem("CHANGE_SIGN").Value);
            UseForContactType = Convert.ToInt32(node.Attributes.GetNamedItem("USE_FOR_CONTACT_TYPE").Value);
            GenerateSettlement = Convert.ToInt32(Convert.ToInt32(node.Attributes.GetNamedItem("GENERATE_SETTLEMENT").Value));
            // An empty settle date attribute defaults to 1; SETTLE_PAYMENT_DATE below follows the
            // same rule.
            if (node.Attributes.GetNamedItem("SETTLE_OPERATION_DATE").Value != "")
                SettleOperationDate = Convert.ToInt32(Convert.ToInt32(node.Attributes.GetNamedItem("SETTLE_OPERATION_DATE").Value));
            else
                SettleOperationDate = 1;

            if (node.Attributes.GetNamedItem("SETTLE_PAYMENT_DATE").Value != "")
                SettlePaymentDate = Convert.ToInt32(Convert.ToInt32(node.Attributes.GetNamedItem("SETTLE_PAYMENT_DATE").Value));
            else
                SettlePaymentDate = 1;
            MarkersRule = Convert.ToInt32(node.Attributes.GetNamedItem("USE_TAGS_PARAM").Value);
            // Tags are parsed only when USE_TAGS_PARAM is above 1. Each comma-separated tag,
            // trimmed and uppercased, is the key, and its value is the piece after the first
            // dollar sign, or the whole tag if it has none. So "abc$def, xyz" gives ABC$DEF mapped
            // to DEF and XYZ mapped to XYZ, while "a$b$c" maps to B. A repeated tag makes
            // Dictionary.Add throw.
            if (MarkersRule > 1)
            {
                string[] tags = node.Attributes.GetNamedItem("USE_TAGS").Value.Trim().Split(',');
                for (int i = 0; i < tags.Length; i++)
                {
                    string useAttValue = "";
                    if (tags[i].Contains("$"))
                        useAttValue = tags[i].Trim().Split('$')[1];
                    else
                        useAttValue = tags[i].Trim();
                    Markers.Add(tags[i].Trim().ToUpper(), useAttValue.ToUpper());
                }
            }
            // An empty POS_TYPE yields -1 instead of a parse.
            if (!string.IsNullOrEmpty(node.Attributes.GetNamedItem("POS_TYPE").Value))
                PositionType = Convert.ToInt32(node.Attributes.GetNamedItem("POS_TYPE").Value);
            else
                PositionType = -1;
            PositionCode = node.Attributes.GetNamedItem("POS_CODE").Value;
        }
    }

    /// <summary>
    /// Pattern rule for one VAT register entry, built from a child of the registers element.
    /// </summary>
    public class DaoAccountPatternRegister
    {
        public int ForAmount;
        public string VatRegisterType;
        public string VatRegister;
        public int AmountType;
        public int VatDateSource;
        public Dictionary<string, string> Markers;
        public int MarkersRule;

        public DaoAccountPatternRegister(XmlNode node)
        {
            Markers = new Dictionary<string, string>();
            ForAmount = Convert.ToInt32(node.Attributes.GetNamedItem("FOR_AMOUNT").Value);
            VatRegisterType = node.Attributes.GetNamedItem("VAT_REGISTER_TYPE").Value;
            VatRegister = node.Attributes.GetNamedItem("VAT_REGISTER").Value;
            AmountType = Convert.ToInt32(node.Attributes.GetNamedItem("AMOUNT_TYPE").Value);
            VatDateSource = Convert.ToInt32(node.Attributes.GetNamedItem("VAT_DATE_SOURCE").Value);
            // Unlike DaoAccountPatternOption, an empty USE_TAGS_PARAM is allowed here and leaves
            // MarkersRule at 0, which skips tag parsing.
            if (!string.IsNullOrEmpty(node.Attributes.GetNamedItem("USE_TAGS_PARAM").Value))
                MarkersRule = Convert.ToInt32(node.Attributes.GetNamedItem("USE_TAGS_PARAM").Value);
            // Uses the same tag parsing as DaoAccountPatternOption: the trimmed uppercase tag is
            // the key, the value is the piece after the first dollar sign, and duplicate tags
            // throw.
            if (MarkersRule > 1)
            {
                string[] tags = node.Attributes.GetNamedItem("USE_TAGS").Value.Trim().Split(',');
                for (int i = 0; i < tags.Length; i++)
                {
                    string useAttValue = "";
                    if (tags[i].Contains("$"))
                        useAttValue = tags[i].Trim().Split('$')[1];
                    else
                        useAttValue = tags[i].Trim();
                    Markers.Add(tags[i].Trim().ToUpper(), useAttValue.ToUpper());
                }
            }
        }
    }

    /// <summary>
    /// Pattern rule for one ledger book entry, built from a child of the wpisksiegi element; its
    /// defaults and tag handling differ from DaoAccountPatternOption.
    /// </summary>
    public class DaoAccountPatternBookEntry
    {
        public string OperationDescription;
        public string PatternDescription;
        public string AmountName;
        public int Scope;
        public string PosCode;
        public string PosType;
        public int SettlePaymentDate;
        public int SettleOperationDate;
        public int GenerateSettlement;
        public int UseForContactType;
        public bool ChangeSign;
        public int UseWithAmount;
        public int AmountType;
        public int AdditionalAmountType;
        public int SettleAmountType;
        public string Comments;
        public int ColumnNumber;
        public Dictionary<string, string> Markers;
        public int MarkersRule;
        public  DaoAccountPatternBookEntry(XmlNode node)
        {
            OperationDescription = node.Attributes.GetNamedItem("OPIS").Value;
            PatternDescription = node.Attributes.GetNamedItem("DESCRIPTION").Value;
            AmountName = node.Attributes.GetNamedItem("AMOUNT_NAME").Value;
            Scope = Convert.ToInt32(node.Attributes.GetNamedItem("ZAKRES_OBOWIAZYWANIA").Value);
            PosCode = node.Attributes.GetNamedItem("POS_CODE").Value;
            PosType = node.Attributes.GetNamedItem("POS_TYPE").Value;
            // Empty settle date attributes become -99 here, not 1 as in DaoAccountPatternOption.
            SettlePaymentDate = string.IsNullOrEmpty(node.Attributes.GetNamedItem("SETTLE_PAYMENT_DATE").Value) ? -99 : Convert.ToInt32(node.Attributes.GetNamedItem("SETTLE_PAYMENT_DATE").Value);
            SettleOperationDate = string.IsNullOrEmpty(node.Attributes.GetNamedItem("SETTLE_OPERATION_DATE").Value) ? -99 : Convert.ToInt32(node.Attributes.GetNamedItem("SETTLE_OPERATION_DATE").Value);
            GenerateSettlement = Convert.ToInt32(node.Attributes.GetNamedItem("GENERATE_SETTLEMENT").Value);
            UseForContactType = Convert.ToInt32(node.Attributes.GetNamedItem("USE_FOR_CONTACT_TYPE").Value);
            // This is an exact, case-sensitive comparison: only "True" sets ChangeSign, any other
            // text including "true" leaves it false, and no exception is thrown.
            ChangeSign = node.Attributes.GetNamedItem("CHANGE_SIGN").Value == "True";
            UseWithAmount = Convert.ToInt32(node.Attributes.GetNamedItem("USE_WITH_AMOUNT").Value);
            AmountType = Convert.ToInt32(node.Attributes.GetNamedItem("AMOUNT_TYPE").Value);
            AdditionalAmountType = Convert.ToInt32(node.Attributes.GetNamedItem("KWOTA_DODATKOWA_TYP").Value);
            SettleAmountType = Convert.ToInt32(node.Attributes.GetNamedItem("SETTLE_AMOUNT_TYPE").Value);
            Comments = node.Attributes.GetNamedItem("UWAGI").Value;
            ColumnNumber = Convert.ToInt32(node.Attributes.GetNamedItem("NR_KOLUMNY").Value);
            MarkersRule = Convert.ToInt32(node.Attributes.GetNamedItem("USE_TAGS_PARAM").Value);
            Markers = new Dictionary<string, string>();
            // Any nonzero USE_TAGS_PARAM enables tags. Each raw comma piece is its own key and
            // value, without trimming or uppercasing, so "A, B" gives "A" and " B". The indexer
            // lets a repeated tag overwrite the earlier one instead of throwing.
            if (MarkersRule != 0)
            {
                string tagsValues = node.Attributes.GetNamedItem("USE_TAGS").Value;
                string[] tags = tagsValues.Split(',');
                for (int i = 0; i < tags.Length; i++)
                {
                    Markers[tags[i]] = tags[i];
                }
            }
        }
    }

    /// <summary>
    /// Import wzorcow KSH
    /// </summary>
    public class DaoAccountPatterns
    {
        public int DocType;
        public string Description;
        public string DaybookSymbol;
        /// <summary>
        /// Holds one code from the comma-separated NUMERATION_TEMPLATE attribute; Load uses it as
        /// the dictionary key.
        /// </summary>
        public string NumerationTemplate;
        public int AccountDateSource;
        public int OperationDateSource;
        public string Comments;
        public List<DaoAccountPatternOption> Options;
        public List<DaoAccountPatternRegister> Registers;
        public List<DaoAccountPatternBookEntry> BookEntries;

        /// <summary>
        /// Tworzenie wzorca
        /// </summary>
        public static List<DaoAccountPatterns> Create(XmlNode node)
        {
            // Each pattern copies the node's header attributes but gets its own option, register
            // and book entry objects, because the child nodes are parsed again on every pass;
            // "FV,FK" yields two independent patterns. Pieces are not trimmed, so "FV, FK" yields
            // " FK", and an empty piece yields an empty template.
            List<DaoAccountPatterns> list = new List<DaoAccountPatterns>();
            string numeration = node.Attributes.GetNamedItem("NUMERATION_TEMPLATE").Value;
            string[] nums = numeration.Split(',');
            foreach (string num in nums)
            {
                DaoAccountPatterns pattern = new DaoAccountPatterns();
                pattern.Options = new List<DaoAccountPatternOption>();
                pattern.Registers = new List<DaoAccountPatternRegister>();
                pattern.BookEntries = new List<DaoAccountPatternBookEntry>();
                pattern.DocType = Convert.ToInt32(node.Attributes.GetNamedItem("DOC_TYPE").Value);
                pattern.Description = node.Attributes.GetNamedItem("DESCRIPTION").Value;
                pattern.DaybookSymbol = node.Attributes.GetNamedItem("DAYBOOK_SYMBOL").Value;
                pattern.NumerationTemplate = num;
                pattern.AccountDateSource = Convert.ToInt32(node.Attributes.GetNamedItem("ACCOUNT_DATE_SOURCE").Value);
                pattern.OperationDateSource = Convert.ToInt32(node.Attributes.GetNamedItem("OPERATION_DATE_SOURCE").Value);
                pattern.Comments = node.Attributes.GetNamedItem("OPIS").Value;

                // Each child of positions, registers and wpisksiegi goes to the matching
                // constructor; a missing container element just leaves that list empty.
                XmlNode optionsNode = node.SelectSingleNode("positions");
                if (optionsNode != null)
                {
                    foreach (XmlNode optionNode in optionsNode.ChildNodes)
                    {
                        DaoAccountPatternOption option = new DaoAccountPatternOption(optionNode);
                        pattern.Options.Add(option);
                    }
                }

                XmlNode registersNode = node.SelectSingleNode("registers");
                if (registersNode != null)
                {
                    foreach (XmlNode registerNode in registersNode.ChildNodes)
                    {
                        DaoAccountPatternRegister register = new DaoAccountPatternRegister(registerNode);
                        pattern.Registers.Add(register);
                    }
                }

                XmlNode bookEntriesNode = node.SelectSingleNode("wpisksiegi");
                if (bookEntriesNode != null)
                {
                    foreach (XmlNode bookEntryNode in bookEntriesNode.ChildNodes)
                    {
                        DaoAccountPatternBookEntry bookEntry = new DaoAccountPatternBookEntry(bookEntryNode);
                        pattern.BookEntries.Add(bookEntry);
                    }
                }
                
                list.Add(pattern);
            }

            return list;
        }

        /// <summary>
        /// Wczytywanie wzorcow z pliku
        /// </summary>
        public static Dictionary<string, DaoAccountPatterns> Load(byte[] data, string desc = null)
        {
            Dictionary<string, DaoAccountPatterns> list = new Dictionary<string, DaoAccountPatterns>();
            XmlDocument xml = new XmlDocument();
            // Trimming U+FEFF removes a leading byte order mark, so the string handed to LoadXml
            // starts with the XML itself.
            string strXML = Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
            xml.LoadXml(strXML);
            // SelectSingleNode returns null when this path is absent, and the loop below would
            // then throw, so the file must contain main/header/patterns.
            XmlNode patternsNode = xml.SelectSingleNode("main/header/patterns");
            foreach (XmlNode node in patternsNode.ChildNodes)
            {
                List<DaoAccountPatterns> pats = Create(node);
                foreach (DaoAccountPatterns patt in pats)
                {
                    // With desc given, only patterns whose OPIS equals it ignoring case are kept.
                    // Patterns with an empty numeration code are always skipped. A code seen
                    // twice, even across different pattern nodes, throws.
                    if ((desc != null) && (patt.Comments.ToLower() != desc.ToLower()))
                        continue;
                    if (string.IsNullOrEmpty(patt.NumerationTemplate))
                        continue;
                    if (list.ContainsKey(patt.NumerationTemplate))
                        throw new Exception("Istnieje już wzorzec dla kodu " + patt.NumerationTemplate);
                    list.Add(patt.NumerationTemplate, patt);
                }
            }
            return list;
        }

        /// <summary>
        /// Scans options in file order and returns the parent account from the first contact-type-2
        /// option whose Wn account, or else whose Ma account, carries the customer suffix; it
        /// returns null when none does.
        /// </summary>
        public string getCustomerParentAccount(string customerSymbol)
        {
            foreach (DaoAccountPatternOption opt in Options)
            {
                if (opt.UseForContactType == 2)
                {
                    // The suffix is "-#" plus the symbol, and the cut removes that whole suffix:
                    // for "401-#K" it returns "401".
                    if (opt.AccountWn.EndsWith("-#" + customerSymbol))
                    {
                        return opt.AccountWn.Substring(0, opt.AccountWn.Length - 2 - customerSymbol.Length);
                    }

                    if (opt.AccountMa.EndsWith("-#" + customerSymbol))
                    {
                        return opt.AccountMa.Substring(0, opt.AccountMa.Length - 2 - customerSymbol.Length);
                    }
                }
            }

            return null;
        }
    }
}
