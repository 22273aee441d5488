/*
 * Reads the payload through to the end of the box and discards it, so parsing moves past the box
 * without keeping its content.
 */
namespace GarriTor.MP4Toolkit
{
	/// <summary>
	/// UUID box.
	/// 
	/// Audio visual extensions of ISO mp4 uses this box.
	/// See Table 1 in http://isotc.iso.org/livelink/livelink/download?nodeid=65051&command=doc%2Cview&nodeSubtype=Document&version=1.0
	/// </summary>
	internal class UuidBox : Box
	{
		public UuidBox(Box box) : base(box)
		{
			reader.ReadBuffer(RemainingBytes());
		}
	}
}
