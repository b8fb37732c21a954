/*
 * Names SDK file categories; Unassigned, being first, is the default.
 */
namespace TT.Win.SDK
{
	public enum FileType
	{
		Unassigned,
		Unknown,
		Image,
		Video,
		Text,
		PDF,
		Excel,
		Doc,
		PPT
	}
}
