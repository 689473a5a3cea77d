/*
 * Holds every TagBar setting in memory and moves the settings to and from one XML file. Initialize
 * sets the defaults, Start makes sure the folder exists, LoadConfiguration replaces the values
 * from the file and SaveConfiguration writes them back; saving needs the folder that Start
 * creates. Plain settings go through reflection: each public property with a public setter becomes
 * one Setting element. Its value is turned to and from text by the TypeDescriptor converter of its
 * type, in the invariant culture, so colors, fonts, points and enums round-trip the same way.
 * Session keys and categories have private setters, so that path skips them and they get elements
 * of their own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using TagBar.Base;
using TagBar.GUI;

namespace TagBar
{
    /// <summary>
    /// The Last.fm interface TagBar talks to.
    /// </summary>
    public enum LastFmApiVersion
    {
        /// <summary>
        /// The only value. It is saved and read back by name through the enum converter, like the
        /// other enum settings.
        /// </summary>
        vSharp
    }

    /// <summary>
    /// All settings of TagBar. They live in one XML file in the user's application data folder:
    /// a Setting element for each plain value, a SessionKey element for each user and a Category
    /// element, with its Item elements, for each category.
    /// </summary>
    public class ConfigurationManager
    {
        public bool Fade { get; set; }

        public double FadeTo { get; set; }

        public double FadeInterval { get; set; }

        public int InfoBoxHeightBig { get; set; }

        public int InfoBoxHeightSmall { get; set; }

        public int InfoBoxWidth { get; set; }

        public Color InfoBoxColor { get; set; }

        public Point WindowLocation { get; set; }

        public bool CheckForUpdate { get; set; }

        /// <summary>
        /// Saved as a plain Setting. PreferencesDialog sets it to the user who last signed in
        /// there.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Empty by default. PreferencesDialog hands the key and the secret to LastFmSharpManager
        /// when a user signs in.
        /// </summary>
        public string ApiKey { get; set; }

        public string ApiSecret { get; set; }

        public int TagBarWidth { get; set; }

        public Color TagBarColor { get; set; }

        public StartupLocation StartupLocation { get; set; }

        public bool DisplayTrayIcon { get; set; }

        public LastFmApiVersion LastfmApiVersion { get; set; }

        public Color TagTextColorArtist { get; set; }

        public Color TagTextColorTrack { get; set; }

        public Color TagTextColorAlbum { get; set; }

        public Color TagTextColorPlaylist { get; set; }

        public Color TagTextColorLove { get; set; }

        public Color TagTextColorBan { get; set; }

        public Font TagFontArtist { get; set; }

        public Font TagFontTrack { get; set; }

        public Font TagFontAlbum { get; set; }

        public Font TagFontPlaylist { get; set; }

        public Font TagFontLove { get; set; }

        public Font TagFontBan { get; set; }

        /// <summary>
        /// Key is a user name, Value that user's session key.
        /// </summary>
        public List<StringKeyValuePair> SessionKeys { get; private set; }

        /// <summary>
        /// The private setter keeps this out of the Setting elements. LoadConfiguration swaps in a
        /// whole new object rather than filling the old one, so a reference taken earlier still
        /// sees the old categories.
        /// </summary>
        public CategoryManager CategoryManager { get; private set; }

        /// <summary>
        /// A TagBar folder under the current user's roaming application data folder.
        /// </summary>
        private static string SettingsFolder
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(
                    Environment.SpecialFolder.ApplicationData), "TagBar");
            }
        }

        private static string SettingsFile
        {
            get { return Path.Combine(SettingsFolder, "TagBar.xml"); }
        }

        /// <summary>
        /// Gives every setting its default: no user and no category.
        /// </summary>
        public void Initialize()
        {
            // SaveConfiguration and PreferencesDialog read SessionKeys and CategoryManager, which
            // stay null until this method runs or a load succeeds.
            this.Fade = true;
            this.FadeTo = 0.4;
            this.FadeInterval = 0.05;
            this.InfoBoxHeightBig = 88;
            this.InfoBoxHeightSmall = 5;
            this.InfoBoxWidth = 203;
            this.InfoBoxColor = SystemColors.Info;
            this.WindowLocation = new Point(10, 10);
            this.CheckForUpdate = true;
            this.UserName = String.Empty;
            this.ApiKey = String.Empty;
            this.ApiSecret = String.Empty;
            this.TagBarWidth = 629;
            this.TagBarColor = SystemColors.Menu;
            this.StartupLocation = StartupLocation.Remember;
            this.DisplayTrayIcon = true;
            this.LastfmApiVersion = LastFmApiVersion.vSharp;
            this.TagTextColorArtist = Color.DarkBlue;
            this.TagTextColorTrack = Color.DarkGreen;
            this.TagTextColorAlbum = Color.DarkRed;
            this.TagTextColorPlaylist = Color.DarkOrange;
            this.TagTextColorLove = Color.DeepPink;
            this.TagTextColorBan = Color.DimGray;
            // One Font object is shared by four kinds of button. The Love and Ban fonts are
            // separate objects made from it with bold and strikeout.
            Font font = new Font("Microsoft Sans Serif", 8.25F);
            this.TagFontArtist = font;
            this.TagFontTrack = font;
            this.TagFontAlbum = font;
            this.TagFontPlaylist = font;
            this.TagFontLove = new Font(font, FontStyle.Bold);
            this.TagFontBan = new Font(font, FontStyle.Strikeout);
            this.SessionKeys = new List<StringKeyValuePair>();
            this.CategoryManager = new CategoryManager();
        }

        /// <summary>
        /// Makes sure that the folder of the settings file exists.
        /// </summary>
        public void Start()
        {
            // Does nothing if the folder already exists. It is needed because XElement.Save does
            // not create missing folders.
            Directory.CreateDirectory(SettingsFolder);
        }

        /// <summary>
        /// Reads the settings file. Everything is read before anything is set, so a missing or
        /// broken file throws and leaves the settings as they were.
        /// </summary>
        public void LoadConfiguration()
        {
            // Throws if the file is missing or is not well-formed XML, before any setting has
            // changed.
            XElement root = XDocument.Load(SettingsFile).Root;
            List<KeyValuePair<PropertyInfo, object>> values =
                new List<KeyValuePair<PropertyInfo, object>>();
            foreach (XElement setting in root.Elements("Setting"))
            {
                PropertyInfo property = typeof(ConfigurationManager).GetProperty(
                    (string)setting.Attribute("name"));
                // A name that matches no public property, or a property without a public setter,
                // is skipped without error. FromText throws on a value its converter cannot parse,
                // and that aborts the whole load.
                if (property != null && property.GetSetMethod() != null)
                {
                    values.Add(new KeyValuePair<PropertyInfo, object>(property,
                        FromText(property.PropertyType, setting.Value)));
                }
            }

            List<StringKeyValuePair> sessionKeys = new List<StringKeyValuePair>();
            foreach (XElement sessionKey in root.Elements("SessionKey"))
            {
                sessionKeys.Add(new StringKeyValuePair(
                    (string)sessionKey.Attribute("user"), sessionKey.Value));
            }

            CategoryManager categoryManager = new CategoryManager();
            foreach (XElement category in root.Elements("Category"))
            {
                string categoryName = (string)category.Attribute("name");
                CategoryParameters categoryParameters = new CategoryParameters();
                categoryParameters.BackgroundColor = (Color)FromText(
                    typeof(Color), (string)category.Attribute("color"));
                // The explicit XAttribute conversion throws when separators is missing. It accepts
                // the XmlConvert forms true, false, 1 and 0, and saving writes true or false.
                categoryParameters.ShowSeparators = (bool)category.Attribute("separators");
                foreach (XElement item in category.Elements("Item"))
                {
                    SimpleTagItem sti = new SimpleTagItem(categoryName,
                        (string)item.Attribute("name"),
                        (string)item.Attribute("value"),
                        (SubmitType)FromText(typeof(SubmitType), (string)item.Attribute("submitType")),
                        (TagMode)FromText(typeof(TagMode), (string)item.Attribute("tagMode")));
                    // Keyed by the item itself and kept in file order, so the buttons come back in
                    // the order they were saved.
                    categoryParameters.ItemsDict[sti] = sti;
                }

                // A second Category with the same name replaces the first one's parameters but
                // keeps the first one's position.
                categoryManager[categoryName] = categoryParameters;
            }

            // Applied only now, after every element has parsed, so an exception above leaves the
            // old settings untouched.
            foreach (KeyValuePair<PropertyInfo, object> value in values)
            {
                value.Key.SetValue(this, value.Value, null);
            }

            // Replaced as whole objects, not merged, so categories and session keys missing from
            // the file are gone afterwards.
            this.SessionKeys = sessionKeys;
            this.CategoryManager = categoryManager;
        }

        /// <summary>
        /// Writes every setting to the settings file.
        /// </summary>
        public void SaveConfiguration()
        {
            XElement root = new XElement("TagBar");
            foreach (PropertyInfo property in typeof(ConfigurationManager).GetProperties())
            {
                // GetSetMethod without arguments returns only a public setter, which leaves
                // SessionKeys and CategoryManager out of the Setting elements.
                if (property.GetSetMethod() != null)
                {
                    // ToText uses the converter of the value's runtime type. For these properties
                    // that is the same converter FromText finds through the property type.
                    root.Add(new XElement("Setting",
                        new XAttribute("name", property.Name),
                        ToText(property.GetValue(this, null))));
                }
            }

            foreach (StringKeyValuePair skvp in this.SessionKeys)
            {
                root.Add(new XElement("SessionKey",
                    new XAttribute("user", skvp.Key), skvp.Value));
            }

            // Categories are written in CategoryManager order, and LoadConfiguration restores that
            // order.
            foreach (string categoryName in this.CategoryManager.Keys)
            {
                CategoryParameters categoryParameters = this.CategoryManager[categoryName];
                XElement category = new XElement("Category",
                    new XAttribute("name", categoryName),
                    new XAttribute("color", ToText(categoryParameters.BackgroundColor)),
                    new XAttribute("separators", categoryParameters.ShowSeparators));
                foreach (SimpleTagItem sti in categoryParameters.ItemsDict.Values)
                {
                    // The enum attributes are written as their names, which FromText turns back
                    // through the enum converter.
                    category.Add(new XElement("Item",
                        new XAttribute("name", sti.TagItemName),
                        new XAttribute("value", sti.TagItemValue),
                        new XAttribute("submitType", sti.SubmitType),
                        new XAttribute("tagMode", sti.TagMode)));
                }

                root.Add(category);
            }

            // Overwrites the whole file and needs the folder that Start creates.
            root.Save(SettingsFile);
        }

        /// <summary>
        /// Converts a value to text in the invariant culture, so a file written under one locale
        /// reads back under another.
        /// </summary>
        private static string ToText(object value)
        {
            return TypeDescriptor.GetConverter(value).ConvertToInvariantString(value);
        }

        private static object FromText(Type type, string text)
        {
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
        }
    }
}
