/*
 * Extracts a zip into persistentDataPath under a folder named after the zip file, creating folders
 * and overwriting existing files.
 */
using UnityEngine;
using System.IO;
using System.IO.Compression;

public static class Zipper
{
	//zipをpersistentDataPath/<zip名>フォルダに展開する
	public static void UnZip( string zipPath , int split )
	{
		string folder = Application.persistentDataPath + "/" + Path.GetFileNameWithoutExtension( zipPath );
		using( ZipArchive zip = ZipFile.OpenRead( zipPath ) )
		{
			foreach( ZipArchiveEntry entry in zip.Entries )
			{
				string dest = Path.GetFullPath( Path.Combine( folder , entry.FullName ) );
				// Entries that resolve outside that folder, such as "../x", are skipped; the
				// trailing separator keeps a sibling like "data2" from passing for "data".
				if( !dest.StartsWith( Path.GetFullPath( folder ) + Path.DirectorySeparatorChar ) )
				{
					continue;
				}
				if( entry.Name == string.Empty )
				{
					Directory.CreateDirectory( dest );
					continue;
				}
				Directory.CreateDirectory( Path.GetDirectoryName( dest ) );
				entry.ExtractToFile( dest , true );
			}
		}
	}
}
