/*
 * Exposes the RTP-Info header's parsed track list and releases it on disposal by clearing the
 * list.
 */
using System;
namespace GarriTor.RTSP
{
 public partial class RTPInfo : BaseHeader, IDisposable
 {
  public System.Collections.Generic.List<RTPInfoStreamURL> Tracks
  {
   get
   {
    return this.tracks;
   }
   set
   {
    this.tracks = value;
   }
  }
  protected virtual void Dispose(bool disposing)
  {
   if (disposing)
   {
    this.tracks.Clear();
   }
  else
   {
    // Routes back through the public Dispose, which calls Dispose(true) and so clears the tracks.
    ReleaseResources();
   }
  }

  public void Dispose()
  {
   Dispose(true);
   GC.SuppressFinalize(this);
  }
 }
}
