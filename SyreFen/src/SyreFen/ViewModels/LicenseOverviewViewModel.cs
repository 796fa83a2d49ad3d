/*
 * Builds the license list and teaser list for a license overview screen from XML returned by the
 * RegSys4 registration system. LoadLicenses fetches the XML and clears both observable
 * collections. It then fills Licenses from the children of a Data element and Teasers from a
 * following Teasers sibling, asking RegSys4 for each entry whether it is owned and whether it
 * should be visible. BoughtLicenses and AvailableLicenses are derived on every read by filtering
 * Licenses on Bought. Licenses and Teasers must be assigned before LoadLicenses runs, because it
 * clears and appends to them rather than replacing them.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Management;

using Ralbevel.ApplicationUtils;
using Ralbevel.Mvvm;
using Ralbevel.Registration.RegSys4;
using SyreFen.ViewModels;
using System.Xml;

namespace SyreFen.ViewModels
{
    [Locator("LicenseOverviewViewModel")]
    class LicenseOverviewViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing store for Licenses; LoadLicenses changes this collection in place, so views see
        /// Clear and Add through the collection's own change events, not through OnPropertyChanged.
        /// </summary>
        private ObservableCollection<LicenseViewModel> licenses;
        private ObservableCollection<LicenseViewModel> teasers;


        public ObservableCollection<LicenseViewModel> Licenses
        {
            get
            {
                return licenses;
            }
            set
            {
                licenses = value;
                OnPropertyChanged(nameof(Licenses));
            }
        }

        /// <summary>
        /// Returns the Licenses already bought by the customer
        /// </summary>
        public ObservableCollection<LicenseViewModel> BoughtLicenses
        {
            // Builds a fresh collection on every read, so it is a snapshot: later changes to
            // Licenses or to a license's Bought flag do not appear in it, and no change
            // notification is raised for this property.
            get
            {
                return new ObservableCollection<LicenseViewModel>(
                    from license in licenses
                    where license.Bought
                    select license);
            }
            // Assigning through this setter has no effect; the value always comes from filtering
            // the licenses field.
            private set { }
        }

        /// <summary>
        /// Returns the Licenses available licenses for the customer
        /// </summary>
        public ObservableCollection<LicenseViewModel> AvailableLicenses
        {
            get
            {
                return new ObservableCollection<LicenseViewModel>(
                    from license in licenses
                    where !license.Bought
                    select license);
            }
            // As with BoughtLicenses, the setter discards its value and the getter returns the
            // entries whose Bought is false.
            private set { }
        }

        /// <summary>
        /// Gets the apps the customers can buy
        /// </summary>
        public ObservableCollection<LicenseViewModel> Teasers
        {
            get
            {
                return teasers;
            }
            set
            {
                teasers = value;
                OnPropertyChanged(nameof(Teasers));
            }
        }

        /// <summary>
        /// Loads the licenses of the customer and the apps available for him
        /// from the registration system
        /// </summary>
        public void LoadLicenses(
            EMREGSYSMODEL emRegSysModel = EMREGSYSMODEL.EMRegSysModelUnkown)
        {
            // Stays empty if RegSys4.Instance is null, in which case LoadXml below throws and the
            // error is logged after both collections have already been cleared.
            string sBuff = "";
            // Only the version-4 model is handled; any other value, including the default, returns
            // without touching either collection.
            if (emRegSysModel == EMREGSYSMODEL.EMRegSysModelVersion4)
            {
                // load RegSys4 license information
                RegSys4 RegSys4 = RegSys4.Instance;
                try
                {
                    if (RegSys4.Instance != null)
                        sBuff = RegSys4.GetAvailableLicenseInfoXML();
                }
                catch (Exception ex)
                {
                    // A failure while fetching is logged as critical and returns before the
                    // collections are cleared, so the previous lists stay in place.
                    AppHelper.Instance.Tracer.TraceEvent(TraceEventType.Critical, 0, ex.Message);
                    return;
                }
                // Clearing happens only after the fetch succeeds; a later parse error leaves the
                // collections holding whatever was added before it.
                Licenses.Clear();
                Teasers.Clear();

                try
                {
                    XmlDocument doc = new XmlDocument();
                    // With no resolver, the parser does not fetch external DTDs or entities that
                    // the XML refers to.
                    doc.XmlResolver = null;
                    doc.LoadXml(sBuff);
                    XmlNode elements = doc.DocumentElement;
                    // Descends through first children until it reaches a node named Data or a node
                    // with no children; the entries are the children of whichever node it stops
                    // at.
                    while (elements.Name != "Data" && elements.HasChildNodes == true)
                    {
                        elements = elements.FirstChild;
                    }
                    XmlNodeList items = elements.ChildNodes;
                    for (int i = 0; i < items.Count; i++)
                    {
                        XmlNode dummy = items.Item(i);
                        // Each entry gets its position and a flag that is true only for the last
                        // one, e.g. with three items the third is built with (2, true).
                        LicenseViewModel licenseInformation = new LicenseViewModel(i, i + 1 == items.Count);
                        // Holds the element name that carries a currency-specific price; it is set
                        // only once a Currency element has been read.
                        string Id = "";
                        string name = null;
                        string regSysCondition = null;
                        string linkToInfo = null;
                        string secondRegSysCondition = null;
                        string linkToBuy = null;
                        string priceOfAddOn = "";
                        string visibilityCondition = "";
                        string licenseConditions = "";

                        XmlNodeList items2 = dummy.ChildNodes;
                        for (int j = 0; j < items2.Count; j++)
                        {
                            XmlNode element = items2.Item(j);
                            if (element.LocalName == "Name")
                            {
                                name = element.InnerText;
                            }
                            else if (element.LocalName == "Id")
                            {
                                regSysCondition = element.InnerText;
                            }
                            else if (element.LocalName == "Iconlink")
                            {
                                linkToInfo = element.InnerText;
                            }
                            else if (element.LocalName == "Currency")
                            {
                                // Currency EUR makes a later sibling named Url_EUR supply the
                                // price, so Currency must come before that element in document
                                // order.
                                Id = "Url_" + element.InnerText;
                            }
                            else if (element.LocalName == Id)
                            {
                                secondRegSysCondition = element.InnerText;
                            }
                            else if (element.LocalName == "Price")
                            {
                                priceOfAddOn = element.InnerText;
                            }
                            else if (element.LocalName == "Url")
                            {
                                linkToBuy = element.InnerText;
                            }
                            else if (element.LocalName == "req_all_licenses")
                            {
                                visibilityCondition = element.InnerText;
                            }
                            else if (element.LocalName == "req_any_licenses")
                            {
                                licenseConditions = element.InnerText;
                            }
                        }

                        // The Name text becomes the Id, and the Name property is a fixed address
                        // prefix followed by that text; if no Name element exists, name stays
                        // null, ToString throws, and the catch below stops parsing.
                        licenseInformation.Id = name;
                        licenseInformation.Name = "http://appservice.example/" + name.ToString();
                        licenseInformation.InfoLink = linkToInfo;
                        // The currency-specific price takes precedence; the generic Price text is
                        // used only when that value is absent or whitespace.
                        if (string.IsNullOrWhiteSpace(secondRegSysCondition))
                            secondRegSysCondition = priceOfAddOn;
                        licenseInformation.Price = secondRegSysCondition;
                        licenseInformation.BuyLink = linkToBuy;
                        // The Id element's text is the license name checked with RegSys4.
                        if (RegSys4.IsNamedLicenseAvailable(regSysCondition))
                            licenseInformation.Bought = true;
                        // req_any_licenses is a semicolon list, and the entry counts as bought if
                        // any one of its names is available, e.g. A;B with only B owned sets
                        // Bought on the second check and stops. Bought is never set back to false
                        // here.
                        if (string.IsNullOrWhiteSpace(licenseConditions) == false)
                        {
                            foreach (string conditions in licenseConditions.Split(';').AsEnumerable())
                            {
                                if (RegSys4.IsNamedLicenseAvailable(conditions))
                                {
                                    licenseInformation.Bought = true;
                                    break;
                                }
                            }
                        }
                        // The req_all_licenses text is passed whole to RegSys4.EvaluateCondition,
                        // and the result becomes Visibility; without it, Visibility keeps the
                        // LicenseViewModel default.
                        if (string.IsNullOrWhiteSpace(visibilityCondition) == false)
                        {
                            licenseInformation.Visibility = RegSys4.EvaluateCondition(visibilityCondition);
                        }

                        Licenses.Add(licenseInformation);
                    }


                    // Teasers are read from the node right after the one the descent stopped at,
                    // and only if that node is named Teasers; otherwise Teasers stays empty.
                    elements = elements.NextSibling;
                    if (elements != null && elements.Name == "Teasers")
                    {
                        items = elements.ChildNodes;
                        for (int i = 0; i < items.Count; i++)
                        {
                            XmlNode dummy = items.Item(i);
                            // Teaser positions restart at zero and do not depend on the license
                            // list.
                            LicenseViewModel licenseInformation = new LicenseViewModel(i, i + 1 == items.Count);
                            string Id = "";
                            string name = null;
                            string regSysCondition = null;
                            string linkToInfo = null;
                            string secondRegSysCondition = null;
                            string linkToBuy = null;
                            string priceOfAddOn = "";
                            // Receives the req_all_licenses text below and is used only as the
                            // visibility condition.
                            string url = null;

                            XmlNodeList items2 = dummy.ChildNodes;
                            for (int j = 0; j < items2.Count; j++)
                            {
                                XmlNode element = items2.Item(j);
                                if (element.LocalName == "Name")
                                {
                                    name = element.InnerText;
                                }
                                else if (element.LocalName == "Id")
                                {
                                    regSysCondition = element.InnerText;
                                }
                                else if (element.LocalName == "Iconlink")
                                {
                                    linkToInfo = element.InnerText;
                                }
                                else if (element.LocalName == "Currency")
                                {
                                    Id = "Url_" + element.InnerText;
                                }
                                else if (element.LocalName == Id)
                                {
                                    secondRegSysCondition = element.InnerText;
                                }
                                else if (element.LocalName == "Price")
                                {
                                    priceOfAddOn = element.InnerText;
                                }
                                else if (element.LocalName == "Url")
                                {
                                    linkToBuy = element.InnerText;
                                }
                                else if (element.LocalName == "req_all_licenses")
                                {
                                    url = element.InnerText;
                                }
                            }

                            licenseInformation.Id = name;
                            licenseInformation.Name = "http://appservice.example/" + name.ToString();
                            licenseInformation.InfoLink = linkToInfo;
                            if (string.IsNullOrWhiteSpace(secondRegSysCondition))
                                secondRegSysCondition = priceOfAddOn;
                            licenseInformation.Price = secondRegSysCondition;
                            licenseInformation.BuyLink = linkToBuy;
                            // For teasers, ownership is checked only through the Id element;
                            // req_any_licenses is not read here.
                            if (RegSys4.IsNamedLicenseAvailable(regSysCondition))
                                licenseInformation.Bought = true;
                            if (string.IsNullOrWhiteSpace(url) == false)
                            {
                                licenseInformation.Visibility = RegSys4.EvaluateCondition(url);
                            }

                            Teasers.Add(licenseInformation);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Parse or lookup failures are logged as errors rather than critical events,
                    // and the entries added before the failure remain in both collections.
                    AppHelper.Instance.Tracer.TraceEvent(TraceEventType.Error, 0, ex.Message);
                }
            }
        }
    }
}
