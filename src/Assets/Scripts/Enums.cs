/*
 * Named values for unit kinds, defender orders and a level's win and lose conditions.
 */
namespace Enums
{
	public enum UnitTypes
	{
		Ground,
		Defender,
		Building,
		KeyPoint,
	}

	public enum Orders
	{
		Normal,
		Guard,
		Move,
		Disassemble,
		Collect,
	}

	public enum WinConditions
	{
		DestroyEnemies,
		DestroyRadars,
		Survive,
		Endless,
	}

	public enum LoseConditions
	{
		None,
		DefendBeacons,
	}
}
