using System;

namespace TagBar
{
    /// <summary>
    /// What a drop on a tag button does.
    /// </summary>
    public enum SubmitType
    {
        Tag,
        Playlist,
        Love,
        Ban,
        Special_RemoveKey,
        Special_RemoveValue
    }

    /// <summary>
    /// What a tag is put on: the artist, the track or the album.
    /// </summary>
    public enum TagMode
    {
        Artist,
        Track,
        Album
    }

    /// <summary>
    /// One tag button of a category as it is stored in the settings. Two items are equal when
    /// all five values are.
    /// </summary>
    public class SimpleTagItem
    {
        public SimpleTagItem(string categoryName, string tagItemName,
            string tagItemValue, SubmitType submitType, TagMode tagMode)
        {
            this.CategoryName = categoryName;
            this.TagItemName = tagItemName;
            this.TagItemValue = tagItemValue;
            this.SubmitType = submitType;
            this.TagMode = tagMode;
        }

        public string CategoryName { get; private set; }

        public string TagItemName { get; private set; }

        public string TagItemValue { get; private set; }

        public SubmitType SubmitType { get; private set; }

        public TagMode TagMode { get; private set; }

        public override bool Equals(object obj)
        {
            SimpleTagItem other = obj as SimpleTagItem;
            return other != null
                && this.CategoryName == other.CategoryName
                && this.TagItemName == other.TagItemName
                && this.TagItemValue == other.TagItemValue
                && this.SubmitType == other.SubmitType
                && this.TagMode == other.TagMode;
        }

        public override int GetHashCode()
        {
            return (this.CategoryName + "\n" + this.TagItemName + "\n"
                + this.TagItemValue + "\n" + this.SubmitType + "\n"
                + this.TagMode).GetHashCode();
        }
    }

    /// <summary>
    /// Thrown when a method is called with an argument it cannot work with.
    /// </summary>
    public class ParameterException : Exception
    {
        public ParameterException(string message)
            : base(message)
        {
        }
    }
}
