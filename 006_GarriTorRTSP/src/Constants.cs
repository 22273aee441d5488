/*
 * Supplies the fixed RTSP version text as a static read-only property.
 */
namespace GarriTor.RTSP {
	public class Constants {
		public static string RTSPVersion {
			get {
				return "RTSP/1.0";
			}
		}
	}
}
