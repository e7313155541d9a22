/*
 * Search match modes; implicit values give ContainsAnyWord 0, BeginsWith 1, and EndsWidth 5 after
 * Contains (4).
 */
namespace Workstation.Model.Enums
{
	public enum SearchPattern
	{
		ContainsAnyWord,
		BeginsWith,
		BeginsWithPhrase = 3,
		Exactly = 2,
		Contains = 4,
		EndsWidth
	}
}
