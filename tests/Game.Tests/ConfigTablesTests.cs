/*
 * Builds the generated config tables through a loader that serves a one-row animation table and an
 * empty array for every other file, then checks that the row reads back and that a row missing a
 * field fails to load.
 */
using System;
using Luban;
using SimpleJSON;
using Xunit;

namespace Game.Tests
{
    public class ConfigTablesTests
    {
        private const string AnimationRow =
            "[{\"key\":3,\"path\":[\"Fx/Hit\"],\"posType\":1,\"offsetX\":0.5,\"offsetY\":0,\"duration\":0.25}]";

        private static cfg.Tables Load(string animationJson) =>
            new cfg.Tables(file => JSON.Parse(file == "fighter_animation" ? animationJson : "[]"));

        [Fact]
        public void TablesReadARowBackThroughTheLoader()
        {
            var row = Load(AnimationRow).Animation.Get(3);
            Assert.Equal("Fx/Hit", row.Path[0]);
            Assert.Equal(0.5f, row.OffsetX);
        }

        [Fact]
        public void ARowWithoutAKeyIsRefused()
        {
            // The duration field is swapped for an unknown one, and the exception is expected
            // while Load builds the tables.
            Assert.Throws<SerializationException>(() => Load(AnimationRow.Replace("\"duration\":0.25", "\"other\":1")));
        }
    }
}
