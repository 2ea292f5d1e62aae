namespace MelvaTia.JuicyBlocks.Games.Grids
{
	/// <summary>The colours 0..9 (written 'A'..'J' in layouts) and the negative non-colour types.</summary>
	public enum BlockTypes
	{
		StaticBlocker = -3,
		Blocker = -2,
		Null = -1,

		Red = 0,
		Orange,
		Yellow,
		Green,
		Cyan,
		Blue,
		Purple,
		Pink,
		White,
		Grey,
	}
}
