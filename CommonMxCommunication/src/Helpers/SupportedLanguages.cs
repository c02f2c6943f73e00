/*
 * Holds a fixed, read-only table from language code to a modificator number and a table code,
 * filled once by the static constructor.
 */
using System.Collections.Generic;

namespace CommonMxCommunication.Helpers
{
    internal static class SupportedLanguages
    {
        static SupportedLanguages()
        {
            // Keys use the default case-sensitive comparer, so "EN" is not found; en and de share
            // table code 850.
            LanguageToModificator = new Dictionary<string, ModificatorToAscii>
            {
                { "en", new ModificatorToAscii(129, 850) },
                { "ru", new ModificatorToAscii(130, 1251) },
                { "de", new ModificatorToAscii(131, 850) },
            };
        }

        public static IReadOnlyDictionary<string, ModificatorToAscii> LanguageToModificator { get; private set; }
    }

    internal class ModificatorToAscii
    {
        public ModificatorToAscii(int modificator, int tableCode)
        {
            TableCode = tableCode;
            Modificator = modificator;
        }

        public int TableCode { get; private set; }

        public int Modificator { get; private set; }
    }
}
