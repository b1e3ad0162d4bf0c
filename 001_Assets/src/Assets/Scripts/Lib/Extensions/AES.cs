//ServerManagerの鍵(sKy/sIV)でRijndael-256暗号化する
public static class AES
{
	public static string EncryptRJ256( string plain )
	{
		// Returns ServerManager.EncryptRJ256's result unchanged; this wrapper adds no checks of
		// its own.
		return ServerManager.EncryptRJ256( ServerManager.sKy , ServerManager.sIV , plain );
	}
}
