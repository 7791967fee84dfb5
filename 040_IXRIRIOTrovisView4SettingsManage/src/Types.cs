/*
 * Enumerations that choose which registry base key each settings class opens.
 */
namespace IXRIRIO.TrovisView4SettingsManager
{
	enum TCurrentUserTrovisRegistryKeys
	{
		Settings	= 0,
		Modules		= 1
	};

	enum TLocalMachineTrovisRegistryKeys
	{
		Modules 	= 1
	};
}
