/*
 * Declares three INI item request kinds: keys, values, or both.
 */
namespace GalroVex
{
	enum IniItemTypeEnum
	{
		GetKeys = 0,
		/// <summary>
		/// Numbered 1 and 2 by counting on from GetKeys.
		/// </summary>
		GetValues,
		GetKeysAndValues
	}
}
