/*
 * Drives the mod's SubModule through the stub host with a fresh hero and a temporary HOME folder
 * for each test, which Dispose restores and deletes. Ctrl+K is expected to write gold, the six
 * attributes, each skill's level and focus, and each perk as 1 or 0 into a file named after the
 * hero. Shift+L is expected to read it back with clamping, and the guard cases expect neither key
 * to act.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.InputSystem;
using TaleWorlds.MountAndBlade;
using Xunit;

namespace CharacterTrainer.Tests
{
    // One class, so that the tests run one at a time on the stand-in's static state.
    public class SubModuleTests : IDisposable
    {
        private static readonly InputKey[] Ctrl = { InputKey.LeftCtrl };
        /// <summary>
        /// xUnit builds one instance per test, so each test gets its own GUID folder and its files
        /// stay apart.
        /// </summary>
        private readonly string home = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// Saved before the constructor changes HOME; if it was unset, setting null in Dispose
        /// removes the variable again.
        /// </summary>
        private readonly string oldHome = Environment.GetEnvironmentVariable("HOME");
        private readonly SubModule subModule = new SubModule();
        private readonly Hero hero = new Hero("Tester") { Gold = 1000 };
        private readonly string fileName;

        public SubModuleTests()
        {
            // SavePath's backslashes are part of the names here, so the hero's file lands beside
            // HOME/Documents, which must exist.
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            // Taken after HOME is changed, so the path points into the temporary folder.
            fileName = subModule.SavePath + hero.Name + ".txt";
            Game.Current = new Game { SkillList = new List<SkillObject> { new SkillObject("swords"), new SkillObject("bows") } };
            PerkObject.All = new List<PerkObject> { new PerkObject("owned"), new PerkObject("missing") };
            Campaign.Current = new Campaign { GameStarted = true };
            Hero.MainHero = hero;
            for (int index = 0; index < 6; index++)
            {
                hero.SetAttributeValue((CharacterAttributesEnum)index, index + 1);
            }
            for (int index = 0; index < Game.Current.SkillList.Count; index++)
            {
                // Gives swords level 50 with focus 2 and bows level 30 with focus 1, the values
                // the save test expects; only the first perk is set.
                hero.HeroDeveloper.ChangeSkillLevel(Game.Current.SkillList[index], 50 - 20 * index, false);
                hero.HeroDeveloper.AddFocus(Game.Current.SkillList[index], 2 - index, false);
            }
            hero.SetPerkValue(PerkObject.All[0], true);
        }

        public void Dispose()
        {
            // HOME is put back first, so a failing delete still leaves the environment restored.
            Environment.SetEnvironmentVariable("HOME", oldHome);
            Directory.Delete(home, true);
        }

        [Fact]
        public void CtrlK_SavesHeroToFile()
        {
            GameHost.Tick(subModule, Ctrl, new[] { InputKey.K });

            Assert.Equal(new[]
            {
                "Gold=1000", "Vigor=1", "Control=2", "Endurance=3", "Cunning=4", "Social=5", "Intelligence=6",
                "swords=50", "swords.focus=2", "bows=30", "bows.focus=1", "owned=1", "missing=0"
            }, File.ReadAllLines(fileName));
        }

        [Fact]
        public void ShiftL_LoadsFileWithClampsAndSkipsOtherLines()
        {
            // Mixes out-of-range values, a line with no equals sign and an unknown key; Control
            // and bows have no line at all.
            File.WriteAllLines(fileName, new[]
            {
                "Gold=300", "Vigor=12", "swords.focus=7", "swords=0", "missing=1", "owned=0", "no equals sign", "unknown=4"
            });

            GameHost.Tick(subModule, new[] { InputKey.LeftShift }, new[] { InputKey.L });

            Assert.Equal(300, hero.Gold);
            // Vigor 12 is expected to clamp to 10, while Control keeps its starting 2 because the
            // file never names it.
            Assert.Equal(10, hero.GetAttributeValue(CharacterAttributesEnum.Vigor));
            Assert.Equal(2, hero.GetAttributeValue(CharacterAttributesEnum.Control));
            SkillObject swords = Game.Current.SkillList[0];
            // swords=0 is expected to rise to 1 and focus 7 to drop to 5.
            Assert.Equal(1, hero.GetSkillValue(swords));
            Assert.Equal(5, hero.HeroDeveloper.GetFocus(swords));
            Assert.Equal(30, hero.GetSkillValue(Game.Current.SkillList[1]));
            Assert.False(hero.GetPerkValue(PerkObject.All[0]));
            Assert.True(hero.GetPerkValue(PerkObject.All[1]));
        }

        [Theory]
        [InlineData("no modifier")]
        [InlineData("no campaign")]
        [InlineData("not started")]
        [InlineData("no file")]
        public void Guards_StopSaveAndLoad(string guard)
        {
            // Every case but "no modifier" holds Ctrl, for the load as well as the save.
            InputKey[] held = guard == "no modifier" ? new InputKey[0] : Ctrl;
            if (guard == "no campaign")
            {
                Campaign.Current = null;
            }
            if (guard == "not started")
            {
                Campaign.Current.GameStarted = false;
            }
            // The Gold=1 file gives a load that ran something to change; the "no file" case skips
            // it, so its load finds nothing.
            if (guard != "no file")
            {
                GameHost.Tick(subModule, held, new[] { InputKey.K });
                Assert.False(File.Exists(fileName));
                File.WriteAllText(fileName, "Gold=1\n");
            }

            GameHost.Tick(subModule, held, new[] { InputKey.L });

            // Gold still at 1000 shows the load changed nothing.
            Assert.Equal(1000, hero.Gold);
        }
    }
}
