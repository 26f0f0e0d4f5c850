/*
 * Reads XML lookup files and taxonomy data into flat lists of LoadChildElements rows for the
 * filing startup screens. Most loaders build a path from CommonVar.folderPath, query it with LINQ
 * to XML, and copy trimmed attribute text into Value, Description or Frequency, leaving the other
 * properties null. Files are loaded afresh on each call, and the class keeps no state of its own
 * between calls. Only getScopingQuestion catches exceptions; the other loaders pass a missing file
 * or attribute on to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using iFile.FilingInfoStartUp.Classes;

using System.Web;
using System.Windows.Forms;

using iFileCoreBase.Manage;
using iFileCoreBase.Objects;

namespace iFile.FilingInfoStartUp
{
    /// <summary>
    /// Acts both as the row type that every loader returns and as the home of those loaders; each
    /// loader fills only one or two properties of a row.
    /// </summary>
    public class LoadChildElements
    {

        #region Properties
        private string _value;



        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
        private string _des;


        public string Description
        {
            get { return _des; }
            set { _des = value; }
        }
        private string _frequency;

        public string Frequency
        {
            get { return _frequency; }
            set { _frequency = value; }
        }

        private string _departments;

        public string Departments
        {
            get { return _departments; }
            set { _departments = value; }
        }

        #endregion Properties


        /// <summary>
        /// Returns the value attribute of each ChildElement whose direct parent has ElementId equal
        /// to sheetId. Elements().Descendants searches below each child of the root, so a
        /// ChildElement placed directly under the root is never matched. The parent's ElementId is
        /// read without a null check, so a parent that lacks it throws.
        /// </summary>
        public static List<LoadChildElements> GetChildDetails(string sheetId, string typeofSubmission)
        {
            XDocument doc = XDocument.Load(CommonVar.folderPath + "\\LoadScoping.xml");
            List<XElement> list = doc.Root.Elements().Descendants("ChildElement")
                 .Where(xele1 => xele1.Parent.Attribute("ElementId").Value == sheetId.ToString()).ToList();

            List<LoadChildElements> liLoadChildElements = new List<LoadChildElements>();
            foreach (XElement ele in list)
            {
                // A null or empty typeofSubmission turns the filter off and keeps every matched
                // child. Otherwise each child must have a TypeofSubmission attribute, which is
                // compared case-sensitively: "A" keeps children with TypeofSubmission="A" but
                // drops those with "a".
                if (typeofSubmission != string.Empty && typeofSubmission != null)
                {
                    if (ele.Attribute("TypeofSubmission").Value == typeofSubmission)
                    {
                        liLoadChildElements.Add(new LoadChildElements { Value = ele.Attribute("value").Value });

                    }
                }
                else
                {
                    liLoadChildElements.Add(new LoadChildElements { Value = ele.Attribute("value").Value });

                }

            }
            return liLoadChildElements;
        }


        /// <summary>
        /// Runs the same query and filter as GetChildDetails, but against the file at filePath.
        /// </summary>
        public static List<LoadChildElements> GetChildDetailsFromInternal(string sheetId, string typeofSubmission, string filePath)
        {
            XDocument doc = XDocument.Load(filePath);
            List<XElement> list = doc.Root.Elements().Descendants("ChildElement")
                .Where(xele1 => xele1.Parent.Attribute("ElementId").Value == sheetId.ToString()).ToList();

            List<LoadChildElements> liLoadChildElements = new List<LoadChildElements>();
            foreach (XElement ele in list)
            {
                if (typeofSubmission != string.Empty && typeofSubmission != null)
                {
                    if (ele.Attribute("TypeofSubmission").Value == typeofSubmission)
                    {
                        liLoadChildElements.Add(new LoadChildElements { Value = ele.Attribute("value").Value });

                    }
                }
                else
                {
                    liLoadChildElements.Add(new LoadChildElements { Value = ele.Attribute("value").Value });

                }

            }
            return liLoadChildElements;
        }
        /// <summary>
        /// Retrieve all the form details based on the type passed
        /// </summary>
        /// <param name="formlist"> list of form or code details</param>

        ///<param name="detailtype"> type </param>
        public static List<LoadChildElements> getFormDetails(Object formlist, string detailtype)
        {

            List<LoadChildElements> list = new List<LoadChildElements>();

            // Only the exact, case-sensitive string "form" selects form names. Any other
            // detailtype, including null, selects form codes. formlist must be a
            // List<FormVersiondetails>, or the cast throws.
            if (detailtype == "form")
            {
                IEnumerable<string> selected = ((List<FormVersiondetails>)formlist)
                  .Select(f => f.formName.ToString());

                foreach (string elem in selected)
                {
                    list.Add(new LoadChildElements { Value = elem.Trim() });
                }
            }
            else
            {
                IEnumerable<string> selected1 = ((List<FormVersiondetails>)formlist)
             .Select(f => f.formCode.ToString());

                foreach (string elem in selected1)
                {
                    list.Add(new LoadChildElements { Value = elem.Trim() });
                }
            }

            // Values are trimmed before sorting, so stray spaces don't affect the order. For
            // example, " b" and "a" come out as "a", "b".
            return list.OrderBy(f => f.Value).ToList();

        }

        /// <summary>
        /// Retrieves the values related to the complex Type values
        /// </summary>

        /// <param name="trname">label name from the tr file</param>

        public static List<LoadChildElements> getComplexTypeValues(string trname,string enumType)
        {
            List<LoadChildElements> list = new List<LoadChildElements>();

            TaxonomyManaging objTBind = new TaxonomyManaging();
          
            // Both branches below use objComplexType.Restriction without a null check.
            ComplexTypeSimpleContent objComplexType = objTBind.GetComplexTypeForElementByDataType(trname, enumType);

            // enumType decides the shape of the output. Without a leading "O", the list gets one
            // trimmed entry per enumeration, in the order returned. With it, the list gets exactly
            // two entries, length first and pattern second, so only position tells them apart.
            if (!enumType.StartsWith("O"))
            {
                foreach (string str in objComplexType.Restriction.Enumerations)
                {
                    list.Add(new LoadChildElements { Value = str.Trim().ToString() });
                }
            }
            else if (enumType.StartsWith("O"))
            {
                list.Add(new LoadChildElements { Value = objComplexType.Restriction.Length.ToString().Trim() });
                list.Add(new LoadChildElements { Value = objComplexType.Restriction.Pattern.ToString().Trim() });

            }
            return list;
        }

        /// <summary>
        ///  Retrieves all the currency based on the formname passed
        /// </summary>

        /// <param name="formName">formName</param>
        public List<LoadChildElements> getCurrency(string formName)
        {
            List<LoadChildElements> list = new List<LoadChildElements>();

            XDocument doc = XDocument.Load(CommonVar.folderPath + "\\FormWiseCurrency.xml");           

            // Only Form elements directly under the root are searched, matched on Name after both
            // sides are trimmed and upper-cased, so "f1 " matches "F1". Descendants() then takes
            // nested elements at every depth, and each one must have label and Description
            // attributes.
            List<XElement> objelementList = doc.Root.Elements("Form").Where(xele => xele.Attribute("Name").Value.ToUpper().Trim() == formName.ToUpper().Trim()).
               Descendants().ToList();

            foreach (XElement ele in objelementList)
            {
                list.Add(new LoadChildElements { Value = ele.Attribute("label").Value.Trim().ToString() , 
                    Description = ele.Attribute("Description").Value.Trim().ToString()});
            }

            // An unknown form gives one row with an empty Value and Description instead of an
            // empty list, so the result always has at least one item.
            if (list.Count == 0)
            {
                list.Add(new LoadChildElements { Value = string.Empty,Description=string.Empty});
            }
            return list;
        }

        /// <summary>
        ///  Retrieves all the frequency based on the formname passed
        /// </summary>

        /// <param name="formName">formName</param>               

        public List<LoadChildElements> getFrequencyDetails(string formName)
        {
            List<LoadChildElements> list = new List<LoadChildElements>();



            XDocument doc = XDocument.Load(CommonVar.folderPath + "\\FormWiseCurrency.xml");
         
            // Unlike getCurrency, Form elements are found at any depth. Each matching one adds a
            // row with only Frequency set.
            List<XElement> objelementList = doc.Descendants("Form").ToList();

            foreach (XElement ele in objelementList)
            {
                // Both names are compared upper-cased. Unlike getCurrency, no match gives an
                // empty list.
                if (ele.Attribute("Name").Value.ToUpper().Trim() == formName.ToUpper().Trim())
                {
                    list.Add(new LoadChildElements { Frequency = ele.Attribute("Frequency").Value.Trim().ToString() });
                }
            }

            return list;
        }


        /// <summary>
        ///  Retrieves all the departments
        /// </summary>



        public List<LoadChildElements> GetDepartmentList()
        {
            List<LoadChildElements> list = new List<LoadChildElements>();



            XDocument doc = XDocument.Load(CommonVar.folderPath + "\\DepartmentList.xml");
            // Every element at any depth below each Departments element becomes a row. Each must
            // have an attribute named Value, with a capital V.
            List<XElement> objelementList = doc.Descendants("Departments").
                Descendants().ToList();

            foreach (XElement ele in objelementList)
            {
                list.Add(new LoadChildElements { Value = ele.Attribute("Value").Value.Trim().ToString() });
            }

            return list;
        }




        /// <summary>
        /// Pairs answer options with their scoping question for the return named returnName,
        /// matched after trimming and upper-casing. LoadChildElements doesn't override Equals or
        /// GetHashCode, so keys compare by reference: options with the same text each get their own
        /// entry, and a lookup with a new instance never finds one, so the result has to be read by
        /// enumerating it.
        /// </summary>
        public Dictionary<LoadChildElements, ScopingQst> getScopingQuestion(string returnName)
        {
            Dictionary<LoadChildElements, ScopingQst> dict = new Dictionary<LoadChildElements, ScopingQst>();
            try
            {

                XDocument doc = XDocument.Load(CommonVar.folderPath + "\\LoadScoping.xml");
             
                List<XElement> elementList = doc.Root.Descendants("SQuestion").ToList();
                // Descendants() returns nodes at every depth below the matching Return, so option
                // elements nested under a question also pass through the loop below. One that
                // lacks an attribute read there throws, and the inner catch skips it.
                List<XElement> objelementList = elementList.Descendants("Return").Where(ele => ele.Attribute("Name").Value.ToUpper().Trim() == returnName.ToUpper().Trim()).
                    Descendants().ToList();
                foreach (XElement ele in objelementList)
                {
                    // A failure on one element only skips the rest of that element. Entries
                    // already added for it stay in the dictionary.
                    try
                    {
                        // For any type other than stringItemType, each element below the question
                        // yields one key from its value attribute, paired with a separate
                        // ScopingQst copied from the question's attributes. For example, two
                        // option children give two entries with the same question text.
                        if (ele.Attribute("type").Value.Trim().ToString() != "stringItemType")
                        {
                            foreach (XElement e in ele.Descendants())
                            {

                                dict.Add(new LoadChildElements { Value = e.Attribute("value").Value.Trim().ToString() },
                                                                    new ScopingQst
                                                                    {
                                                                        Question = ele.Attribute("question").Value.Trim().ToString(),
                                                                        Value = ele.Attribute("value").Value.Trim().ToString(),
                                                                        ID = ele.Attribute("ID").Value.Trim().ToString(),
                                                                        Type = ele.Attribute("type").Value.Trim().ToString()
                                                                    });

                            }
                        }
                        else
                        {
                            // A stringItemType question gets one entry keyed by an empty Value,
                            // and its child elements are not read.
                            dict.Add(new LoadChildElements { Value = string.Empty },
                                                                    new ScopingQst
                                                                    {
                                                                        Question = ele.Attribute("question").Value.Trim().ToString(),
                                                                        Value = ele.Attribute("value").Value.Trim().ToString(),
                                                                        ID = ele.Attribute("ID").Value.Trim().ToString(),
                                                                        Type = ele.Attribute("type").Value.Trim().ToString()
                                                                    });

                        }

                    }
                    catch (Exception)
                    {
                    }
                }
                return dict;
            }
            catch (Exception exc)
            {
                // Failures outside the loop, such as a missing file or a Return without Name,
                // happen before any entry is added. They are logged, and the empty dictionary is
                // returned instead of throwing.
                AppLog.AddtoExceptionLog(exc);
                return dict;
            }
        }

        /// <summary>
        /// Holds the question, value, ID and type attributes of one scoping question.
        /// getScopingQuestion creates a new instance for each dictionary entry, even when several
        /// entries come from the same question.
        /// </summary>
        public class ScopingQst
        {
            private string _qstn;
            private string _value;
            private string _id;
            private string _type;

            public string Question
            {
                get { return _qstn; }
                set { _qstn = value; }
            }
            public string Value
            {
                get { return _value; }
                set { _value = value ;}
            }
            public string ID
            {
                get { return _id; }
                set { _id = value; }
            }
            public string Type
            {
                get { return _type; }
                set { _type = value; }
            }

        }

    }

}
