/// <summary>
/// Integer error codes in which 0 means no error. GamingScene opens the data error panel for any
/// nonzero code its data check returns.
/// </summary>
public class MErrorDefine
{
	public const int NO_ERROR = 0;

	public const int ERROR_OP_LOSE_BP = 1;

	public const int ERROR_OP_LOSE_PF = 2;

	public const int ERROR_OP_PARTLOSE = 3;

	public const int ERROR_OP_FORMAT_BP = 4;

	public const int ERROR_OP_FORMAT_DELETE = 5;

	public const int ERROR_OP_NOFILE_BP = 6;

	public const int ERROR_NET_FORMAT_BP = 11;

	public const int ERROR_NET_FORMAT_NO = 12;

	public const int ERROR_NET_NOFILE_NO = 13;

	public const int ERROR_BP_IO = 31;

	public const int ERROR_BP_NOFILE = 32;

	public const int ERROR_BP_ES3_READ = 33;
}
