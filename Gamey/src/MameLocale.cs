/*
 * Region names as an enum, each valued by its position in the list.
 */
namespace Gamey {
    public enum MameLocale {
        /// <summary>
        /// World is 0, so default(MameLocale) is World.
        /// </summary>
        World,
        USA,
        Asia,
        Europe,
        Japan,
        Korea,
        Taiwan,
        HongKong,
        Russia,
        Germany,
        France,
        Brazil,
    }
}
