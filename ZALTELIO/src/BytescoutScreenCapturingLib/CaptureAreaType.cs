/*
 * Lists six kinds of capture area, from a region or a window to the whole screen, matched by GUID
 * to its COM type library type.
 */
using System;
using System.Runtime.InteropServices;

namespace BytescoutScreenCapturingLib {

  [Guid("2C223EDD-74A7-46BF-88EA-DE35FFE0F891"), TypeIdentifier("8edad3bb-ae5f-43b4-a2f1-b04f4130f2e0", "BytescoutScreenCapturingLib.CaptureAreaType")]
  public enum CaptureAreaType {
    catRegion,
    catWindow,
    catMouse,
    catScreen,
    catVisibleWindow,
    catWebcamFullScreen
  }

}
