/*
 * Appends one key=value line per call, the format of the hero save file.
 */
using System.Text;

namespace CharacterTrainer
{
    public static class StringBuilderExtension
    {

        public static void AddItem(this StringBuilder sb, string key, int value)
        {
            sb.AppendLine(key + "=" + value);
        }
    }
}
