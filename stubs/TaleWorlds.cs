// Stand-in for the host game's API: only the members that the mod calls, on in-memory state, and
// the least host side that sets the keys for one frame and ticks a sub-module.
using System;
using System.Collections.Generic;
using TaleWorlds.Core;
using TaleWorlds.InputSystem;

namespace TaleWorlds.Core
{
    public enum CharacterAttributesEnum
    {
        Vigor,
        Control,
        Endurance,
        Cunning,
        Social,
        Intelligence
    }

    public class SkillObject
    {
        public SkillObject(string stringId)
        {
            StringId = stringId;
        }

        public string StringId { get; }
    }

    public class Game
    {
        public static Game Current { get; set; }

        public List<SkillObject> SkillList { get; set; }
    }
}

namespace TaleWorlds.CampaignSystem
{
    public class Campaign
    {
        public static Campaign Current { get; set; }

        public bool GameStarted { get; set; }
    }

    public class PerkObject
    {
        public PerkObject(string stringId)
        {
            StringId = stringId;
        }

        public static List<PerkObject> All { get; set; }

        public string StringId { get; }
    }

    public class Hero
    {
        private readonly Dictionary<CharacterAttributesEnum, int> attributes = new Dictionary<CharacterAttributesEnum, int>();
        private readonly HashSet<PerkObject> perks = new HashSet<PerkObject>();
        internal readonly Dictionary<SkillObject, int> Skills = new Dictionary<SkillObject, int>();

        public Hero(string name)
        {
            Name = name;
            HeroDeveloper = new HeroDeveloper(this);
        }

        public static Hero MainHero { get; set; }

        public string Name { get; }

        public int Gold { get; set; }

        public HeroDeveloper HeroDeveloper { get; }

        public void ChangeHeroGold(int change)
        {
            Gold += change;
        }

        public int GetAttributeValue(CharacterAttributesEnum attribute)
        {
            attributes.TryGetValue(attribute, out int value);
            return value;
        }

        public void SetAttributeValue(CharacterAttributesEnum attribute, int value)
        {
            attributes[attribute] = value;
        }

        public int GetSkillValue(SkillObject skill)
        {
            Skills.TryGetValue(skill, out int value);
            return value;
        }

        public bool GetPerkValue(PerkObject perk)
        {
            return perks.Contains(perk);
        }

        public void SetPerkValue(PerkObject perk, bool value)
        {
            perks.Remove(perk);
            if (value)
            {
                perks.Add(perk);
            }
        }
    }

    public class HeroDeveloper
    {
        private readonly Hero hero;
        private readonly Dictionary<SkillObject, int> focus = new Dictionary<SkillObject, int>();

        internal HeroDeveloper(Hero hero)
        {
            this.hero = hero;
        }

        public int GetFocus(SkillObject skill)
        {
            focus.TryGetValue(skill, out int value);
            return value;
        }

        public void AddFocus(SkillObject skill, int change, bool checkUnspentFocusPoints)
        {
            focus[skill] = GetFocus(skill) + change;
        }

        public void ChangeSkillLevel(SkillObject skill, int change, bool shouldNotify)
        {
            hero.Skills[skill] = hero.GetSkillValue(skill) + change;
        }
    }
}

namespace TaleWorlds.InputSystem
{
    public enum InputKey
    {
        LeftCtrl,
        LeftShift,
        K,
        L
    }

    public static class Input
    {
        /// <summary>
        /// Keys count as down only while GameHost.Tick runs, and only LeftCtrl, LeftShift, K and L
        /// exist here; the game's Input reads the real keyboard each frame and knows many more
        /// keys.
        /// </summary>
        internal static InputKey[] Held = new InputKey[0];
        internal static InputKey[] Released = new InputKey[0];

        public static bool IsControlOrShiftNotDown()
        {
            return Array.IndexOf(Held, InputKey.LeftCtrl) < 0 && Array.IndexOf(Held, InputKey.LeftShift) < 0;
        }

        public static bool IsKeyReleased(InputKey key)
        {
            return Array.IndexOf(Released, key) >= 0;
        }
    }
}

namespace TaleWorlds.Library
{
    public static class MathF
    {
        public static float Clamp(float value, float min, float max)
        {
            return Math.Min(Math.Max(value, min), max);
        }
    }
}

namespace TaleWorlds.MountAndBlade
{
    public class MBSubModuleBase
    {
        protected internal virtual void OnApplicationTick(float dt)
        {
        }
    }

    // The host's frame: the keys are held and released for this one tick only.
    public static class GameHost
    {
        public static void Tick(MBSubModuleBase subModule, InputKey[] held, InputKey[] released)
        {
            Input.Held = held;
            Input.Released = released;
            subModule.OnApplicationTick(0.016f);
            Input.Held = Input.Released = new InputKey[0];
        }
    }
}
