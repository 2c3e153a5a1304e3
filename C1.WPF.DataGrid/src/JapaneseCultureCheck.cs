/*
 * Checks whether a culture name starts with "ja" through one static method.
 */
using System.Collections;
using C1.Silverlight.DataGrid.Resources;

internal class JapaneseCultureCheck
{
	internal static void CheckJapaneseCulture(Hashtable enRes, Hashtable enResImplicit, Hashtable localRes, Hashtable localResImplicit, string cul)
	{
		// A null cul throws NullReferenceException here.
		cul.StartsWith("ja");
	}
}
