/// <summary>
/// Screen shapes the layout knows, landscape first, then portrait.
/// </summary>
public enum AspectRatio
{
	FourByThree,
	SixteenByTen,
	SixteenByNine,
	EighteenAndHalfByNine,
	EightTwelveAndThreeSeventyFive,
	ThreeByFour,
	TenBySixteen,
	NineBySixteen,
	NineByEighteenAndHalf,
	ThreeSeventyFiveAndEightTwelve
}
