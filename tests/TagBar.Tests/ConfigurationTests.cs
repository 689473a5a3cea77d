/*
 * Checks that ConfigurationManager writes its settings to the settings file in the scratch folder
 * and reads them back. Also checks that a load that cannot be completed leaves every checked
 * setting at its default. Each test calls Initialize and then Start on a fresh manager before it
 * sets, saves or loads anything.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using TagBar.Base;
using TagBar.GUI;
using Xunit;

namespace TagBar.Tests
{
    public class ConfigurationTests : ScratchFolder
    {
        [Fact]
        public void WhatIsSavedComesBackAtTheNextStart()
        {
            ConfigurationManager config = new ConfigurationManager();
            config.Initialize();
            config.Start();
            config.TagBarColor = Color.FromArgb(10, 20, 30);
            config.TagFontLove = new Font(FontFamily.GenericSerif, 12F, FontStyle.Italic);
            config.WindowLocation = new Point(123, 45);
            config.StartupLocation = StartupLocation.TopRight;
            config.FadeTo = 0.25;
            config.Fade = false;
            config.UserName = "alice";
            // The session keys are later checked as one joined string, so "alice=key" also proves
            // that no extra pair was loaded.
            config.SessionKeys.Add(new StringKeyValuePair("alice", "key"));
            CategoryParameters genres = new CategoryParameters();
            genres.BackgroundColor = Color.Khaki;
            genres.ShowSeparators = true;
            SimpleTagItem rock = new SimpleTagItem("Genres", "rock", "rock", SubmitType.Tag, TagMode.Artist);
            SimpleTagItem love = new SimpleTagItem("Genres", "love", "x", SubmitType.Love, TagMode.Track);
            genres.ItemsDict[rock] = rock;
            genres.ItemsDict[love] = love;
            config.CategoryManager["Genres"] = genres;
            // An empty category is saved as well, so the round trip must keep a category that has
            // no items.
            config.CategoryManager["Moods"] = new CategoryParameters();
            config.SaveConfiguration();

            // A separate manager reads the file, so nothing can come from the first manager's
            // memory.
            ConfigurationManager loaded = new ConfigurationManager();
            loaded.Initialize();
            loaded.Start();
            loaded.LoadConfiguration();

            Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), loaded.TagBarColor.ToArgb());
            Assert.Equal(config.TagFontLove, loaded.TagFontLove);
            Assert.Equal(new Point(123, 45), loaded.WindowLocation);
            Assert.Equal(StartupLocation.TopRight, loaded.StartupLocation);
            Assert.Equal(0.25, loaded.FadeTo);
            Assert.False(loaded.Fade);
            Assert.Equal("alice", loaded.UserName);
            Assert.Equal("alice=key", string.Join(",", loaded.SessionKeys.Select(k => k.Key + "=" + k.Value)));
            // Categories must come back in the order they were added, Genres before Moods.
            Assert.Equal(new[] { "Genres", "Moods" }, loaded.CategoryManager.Keys.Cast<string>());
            Assert.Equal(Color.Khaki, loaded.CategoryManager["Genres"].BackgroundColor);
            Assert.True(loaded.CategoryManager["Genres"].ShowSeparators);
            // Items must come back in the order they were put in, rock then love, and are compared
            // with the very objects that were saved.
            Assert.Equal(new[] { rock, love }, loaded.CategoryManager["Genres"].ItemsDict.Values.Cast<SimpleTagItem>());
            Assert.Equal(0, loaded.CategoryManager["Moods"].ItemsDict.Count);
        }

        /// <summary>
        /// There are three inputs: no file at all, XML cut off inside a tag, and well-formed XML
        /// whose Fade value is not a boolean.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("<TagBar><Setting")]
        [InlineData("<TagBar><Setting name=\"TagBarWidth\">5</Setting><Setting name=\"Fade\">maybe</Setting></TagBar>")]
        public void AMissingOrBrokenFileLeavesTheDefaults(string content)
        {
            ConfigurationManager config = new ConfigurationManager();
            config.Initialize();
            config.Start();
            if (content != null)
            {
                File.WriteAllText(this.SettingsFile, content);
            }

            // Every case must throw. In the third case, the TagBarWidth of 5 is read before the
            // bad Fade, yet the width stays at 629, so no part of that file is kept.
            Assert.ThrowsAny<Exception>(() => config.LoadConfiguration());
            Assert.Equal(629, config.TagBarWidth);
            Assert.True(config.Fade);
            Assert.Equal(string.Empty, config.UserName);
            Assert.Equal(0, config.CategoryManager.Count);
        }
    }
}
