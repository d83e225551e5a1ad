/*
 * Holds one DLC file's download state; the defaults (ID -1, progress 1, NotExist) describe a file
 * with no request yet.
 */
using System;

/// <summary>
/// Контейнер состояния дополнительной загрузки.
/// </summary>
public class DlcStateContainer
{
	public readonly string name;
	public Int32 ID = -1;
	public Int32 total;
	public float progress = 1;
	public DlcState state = DlcState.NotExist;
	public adsystem.EDLCError error;
	public bool isDownloadTimeout = false;

	public DlcStateContainer(string Name = "")
	{
		name = Name;
	}
}
