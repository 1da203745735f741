// Plays the host game's part: creates the sub-module that SubModule.xml names, gives it a started
// campaign with a main hero, and ticks it once for each key chord read from standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using TaleWorlds.InputSystem;
using TaleWorlds.MountAndBlade;

// Takes the first SubModule element of SubModule.xml in the executable's folder; First throws if
// the manifest has none.
XElement manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "SubModule.xml")).Descendants("SubModule").First();
// Joins the class name with the DLL file name minus its extension into an assembly-qualified name,
// so "Ns.Mod" with "Mod.dll" gives "Ns.Mod, Mod"; if Type.GetType finds no such type it returns
// null and CreateInstance throws.
string typeName = manifest.Element("SubModuleClassType").Attribute("value").Value + ", " + Path.GetFileNameWithoutExtension(manifest.Element("DLLName").Attribute("value").Value);
MBSubModuleBase subModule = (MBSubModuleBase)Activator.CreateInstance(Type.GetType(typeName));

List<SkillObject> skills = new List<SkillObject> { new SkillObject("swords"), new SkillObject("bows"), new SkillObject("riding") };
PerkObject.All = new List<PerkObject> { new PerkObject("quick_draw"), new PerkObject("steady_hand"), new PerkObject("iron_grip") };
Game.Current = new Game { SkillList = skills };
Campaign.Current = new Campaign { GameStarted = true };
Hero hero = new Hero("Aldric") { Gold = 1000 };
Hero.MainHero = hero;
for (int index = 0; index < 6; index++)
{
    // Attributes in enum order, Vigor to Intelligence, get 2, 3, 4, 2, 3, 4.
    hero.SetAttributeValue((CharacterAttributesEnum)index, 2 + index % 3);
}
for (int index = 0; index < skills.Count; index++)
{
    // Skills get levels 30, 50, 70 and focus 1, 2, 3, and every perk but the second is set.
    hero.HeroDeveloper.ChangeSkillLevel(skills[index], 30 + 20 * index, false);
    hero.HeroDeveloper.AddFocus(skills[index], index + 1, false);
    hero.SetPerkValue(PerkObject.All[index], index != 1);
}

string line;
while ((line = Console.ReadLine()) != null)
{
    // "ctrl+K": the parts before the last are held, the last is released.
    string[] parts = line.Trim().Split('+');
    // Each modifier gets a "left" prefix and is parsed ignoring case, so "ctrl" becomes LeftCtrl;
    // a name the enum lacks, or an empty line, makes Enum.Parse throw and ends the program.
    InputKey[] held = parts.SkipLast(1).Select(part => Enum.Parse<InputKey>("left" + part, true)).ToArray();
    GameHost.Tick(subModule, held, new[] { Enum.Parse<InputKey>(parts.Last(), true) });

    // Printed after the tick, so each line shows the state that chord left behind.
    Console.WriteLine(line + ": Gold=" + hero.Gold
        + string.Concat(Enum.GetValues<CharacterAttributesEnum>().Select(attribute => " " + attribute + "=" + hero.GetAttributeValue(attribute)))
        + string.Concat(skills.Select(skill => " " + skill.StringId + "=" + hero.GetSkillValue(skill) + "/" + hero.HeroDeveloper.GetFocus(skill)))
        + " perks=" + string.Join(",", PerkObject.All.Where(hero.GetPerkValue).Select(perk => perk.StringId)));
}
