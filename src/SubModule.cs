/*
 * Adds hotkeys that write the player's main hero to a text file and apply that file back onto the
 * hero. Each application tick checks the modifier keys, that a started campaign exists and that
 * there is a main hero. After those checks, releasing K saves and releasing L loads. Both use the
 * per-hero path from GetFilename and a format of one key=value line per stat.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.InputSystem;
using TaleWorlds.Library;
using TaleWorlds.MountAndBlade;

namespace CharacterTrainer
{
    public class SubModule : MBSubModuleBase
    {
        public string SavePath
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Mount and Blade II Bannerlord\\CharacterTrainer\\";
            }
        }

        private string GetFilename(Hero hero)
        {
            // The file name comes from the hero's display name, so heroes with the same name share
            // one file.
            return SavePath + hero.Name + ".txt";
        }

        protected override void OnApplicationTick(float dt)
        {
            base.OnApplicationTick(dt);
            // The hotkeys are ignored unless this modifier check passes.
            if (Input.IsControlOrShiftNotDown())
            {
                return;
            }
            if (Campaign.Current == null)
            {
                return;
            }
            if (!Campaign.Current.GameStarted)
            {
                return;
            }
            Hero hero = Hero.MainHero;
            if (hero == null)
            {
                return;
            }

            // Both keys are checked in the same tick, so if both are released together the save
            // runs before the load.
            if (Input.IsKeyReleased(InputKey.K))
            {
                SaveHero(hero);
            }

            if (Input.IsKeyReleased(InputKey.L))
            {
                LoadHero(hero);
            }
        }

        private void SaveHero(Hero hero)
        {
            if (!Directory.Exists(SavePath))
            {
                Directory.CreateDirectory(SavePath);
            }
            StringBuilder builder = new StringBuilder();
            builder.AddItem("Gold", hero.Gold);
            // Indices 0 to 5 are cast to the attribute enum, and Enum.GetName writes the name that
            // LoadHero reads back with Enum.TryParse.
            for (int attributeIndex = 0; attributeIndex < 6; attributeIndex++)
            {
                CharacterAttributesEnum attribute = (CharacterAttributesEnum)attributeIndex;
                builder.AddItem(Enum.GetName(typeof(CharacterAttributesEnum), attribute), hero.GetAttributeValue(attribute));
            }
            var skills = Game.Current.SkillList;
            for (int skillIndex = 0; skillIndex < skills.Count; skillIndex++)
            {
                SkillObject skill = skills[skillIndex];
                builder.AddItem(skill.StringId, hero.GetSkillValue(skill));
                // Focus is stored under the skill id plus a .focus suffix, which LoadHero removes
                // by splitting on the dot.
                builder.AddItem(skill.StringId + ".focus", hero.HeroDeveloper.GetFocus(skill));
            }
            foreach (PerkObject perk in PerkObject.All)
            {
                builder.AddItem(perk.StringId, hero.GetPerkValue(perk) ? 1 : 0);
            }
            File.WriteAllText(GetFilename(hero), builder.ToString());
        }

        private void LoadHero(Hero hero)
        {
            if (!Directory.Exists(SavePath))
            {
                Directory.CreateDirectory(SavePath);
            }
            string filename = GetFilename(hero);
            if (!File.Exists(filename))
            {
                return;
            }
            string[] lines = File.ReadAllLines(filename);

            // Ids are mapped to skill and perk objects once, so each file line needs only a
            // dictionary lookup.
            var skills = Game.Current.SkillList;
            Dictionary<string, SkillObject> skillsById = new Dictionary<string, SkillObject>();
            for (int skillIndex = 0; skillIndex < skills.Count; skillIndex++)
            {
                SkillObject skill = skills[skillIndex];
                skillsById[skill.StringId] = skill;
            }
            Dictionary<string, PerkObject> perksById = new Dictionary<string, PerkObject>();
            foreach (PerkObject perk in PerkObject.All)
            {
                perksById[perk.StringId] = perk;
            }

            for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
            {
                string line = lines[lineIndex];
                if (!line.Contains("="))
                {
                    continue;
                }
                // Only the text before the first equals sign and between the first and second is
                // used, and a value that is not an integer makes Convert.ToInt32 throw.
                string[] parts = line.Split('=');
                string key = parts[0].Trim();
                int value = Convert.ToInt32(parts[1].Trim());

                if (key == "Gold")
                {
                    // Gold changes by the difference: 500 in the file with 300 on hand passes 200.
                    hero.ChangeHeroGold(value - hero.Gold);
                    continue;
                }

                CharacterAttributesEnum attribute;
                if (Enum.TryParse(key, out attribute))
                {
                    // Attribute values are clamped to the range 0 to 10 before being set.
                    hero.SetAttributeValue(attribute, (int)MathF.Clamp(value, 0f, 10f));
                    continue;
                }

                bool isFocus = false;
                SkillObject skill = null;
                // Skills are looked up before perks, so a key that matches a skill is never
                // treated as a perk.
                if (key.Contains(".focus"))
                {
                    skillsById.TryGetValue(key.Split('.')[0], out skill);
                    isFocus = true;
                }
                else
                {
                    skillsById.TryGetValue(key, out skill);
                }

                PerkObject perk;
                if (skill != null)
                {
                    if (isFocus)
                    {
                        // Focus is clamped to the range 0 to 5 and added as a change: 7 in the
                        // file becomes 5, and with 2 current, 3 is added.
                        int focus = (int)MathF.Clamp(value, 0f, 5f);
                        int currentFocus = hero.HeroDeveloper.GetFocus(skill);
                        hero.HeroDeveloper.AddFocus(skill, focus - currentFocus, false);
                    }
                    else
                    {
                        // Skill levels below 1 are raised to 1, and the level changes by the
                        // difference from the current value.
                        int skillValue = Math.Max(value, 1);
                        int currentSkillValue = hero.GetSkillValue(skill);
                        hero.HeroDeveloper.ChangeSkillLevel(skill, skillValue - currentSkillValue, true);
                    }
                }
                else if (perksById.TryGetValue(key, out perk))
                {
                    bool hasPerk = hero.GetPerkValue(perk);
                    // Any nonzero value means the perk is wanted, and the perk is set only when
                    // that differs from the hero's current state.
                    bool wantsPerk = Convert.ToBoolean(value);
                    if (hasPerk != wantsPerk)
                    {
                        hero.SetPerkValue(perk, wantsPerk);
                    }
                }
            }
        }
    }
}
