/*
 * Lists four border styles for a capture area as an enum whose GUID ties it to the matching COM
 * type library type.
 */
using System;
using System.Runtime.InteropServices;

namespace BytescoutScreenCapturingLib {

  [Guid("E3112F68-67B9-4752-B6C4-41948DE34882"), TypeIdentifier("8edad3bb-ae5f-43b4-a2f1-b04f4130f2e0", "BytescoutScreenCapturingLib.CaptureAreaBorderType")]
  public enum CaptureAreaBorderType {
    cabtNone,
    cabtSolid,
    cabtDashed,
    cabtDotted
  }

}
