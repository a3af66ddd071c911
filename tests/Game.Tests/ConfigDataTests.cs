// Tests of the shipped Luban data in src/Resources/DataConfigs/Data (copied beside the test build).
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SimpleJSON;
using Xunit;

namespace Game.Tests
{
    public class ConfigDataTests
    {
        [Fact]
        public void ShippedDataLoadsIntoTablesWhole()
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources/DataConfigs/Data");
            Assert.Equal(45, Directory.GetFiles(dir, "*.json").Length);

            // The loader LubanManager uses: one parsed file per table name; a missing file or a bad row throws here.
            var tables = new cfg.Tables(file => JSON.Parse(File.ReadAllText(Path.Combine(dir, file + ".json"))));

            // Rows the code looks up by fixed id.
            Assert.Equal(47, tables.Chapter.DataList.Count);
            Assert.Equal(47, tables.ChapterBoss.DataList.Count);
            Assert.NotNull(tables.Title.Get(0));
            Assert.NotNull(tables.TowerLayer.Get(1));
            Assert.Equal("Gold", tables.Item.Get(1).Name);
            Assert.NotNull(tables.Character.Get((int)cfg.Fighter.CharacterTypes.Priest));
            Assert.NotNull(tables.Dialog.Get(3));
            Assert.NotNull(tables.LocalizationKey.GetOrDefault("Building/Tavern"));

            // Every text key of the views has its row, so no view shows a bare key.
            var views = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources/FGUI"), "*.xml", SearchOption.AllDirectories);
            var missing = views.SelectMany(view => Regex.Matches(File.ReadAllText(view), "\\b(?:title|text)=\"([^\"]+/[^\"]+)\"")
                .Select(m => m.Groups[1].Value)).Where(key => tables.LocalizationKey.GetOrDefault(key) == null);
            Assert.Empty(missing);
        }
    }
}
