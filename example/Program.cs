// Does LabVIEW's part: creates the two camera classes and calls them as a VI would, printing what each call gives.
using System;
using slcam_labview;

var usb = new SLcam();
Show("SLcam.apiInit", usb.apiInit());
Show("SLcam.getDevicesNum", usb.getDevicesNum());
Show("SLcam.openByIndex(0)", usb.openByIndex(0));
// Each step feeds the next: the first format picks the capture sizes, and the first size string is
// parsed into width and height; an empty array at either index throws IndexOutOfRangeException.
string[] formats = usb.getVideoFormat();
Show("SLcam.getVideoFormat", string.Join(", ", formats));
string[] sizes = usb.getCaptureCapabilities(formats[0]);
Show($"SLcam.getCaptureCapabilities({formats[0]})", string.Join(", ", sizes));
usb.getResolutions(sizes[0], out int width, out int height);
var resolution = new SLcam.SLcamVideoResolution { width = width, height = height };
Show($"SLcam.setCaptureContext({sizes[0]}, {formats[0]})", usb.setCaptureContext(resolution, formats[0]));
Show("SLcam.readFrame", usb.readFrame(out int[] pixels));
// Reassigns width and height with the size reported for the frame just read, not the requested
// size.
usb.getWidthAndHeight(out width, out height);
// X8 prints the pixel as eight hex digits, so 255 shows as 0x000000FF.
Show("SLcam frame", $"{width}*{height}, first pixel 0x{pixels[0]:X8}");
Show("SLcam.close", usb.close());
Show("SLcam.apiDestroy", usb.apiDestroy());

// The static InitNet runs before any instance is made, and DestroyNet pairs with it after Close.
PeltaLor.PeltaLor.InitNet();
var net = new PeltaLor.PeltaLor();
string[] ips = net.Scan();
Show("PeltaLor.Scan", string.Join(", ", ips));
Show($"PeltaLor.InitCamera({ips[0]})", net.InitCamera(ips[0]));
string[] list = net.GetResolutionList();
Show("PeltaLor.GetResolutionList", string.Join(", ", list));
net.ParseResolution(list[0], out width, out height);
Show($"PeltaLor.SetResolution({width}, {height})", net.SetResolution(width, height));
// The frame rate set next is the maximum reported for the chosen resolution.
net.GetMaxFrameRate(out int fps, width, height);
Show($"PeltaLor.SetFrameRate({fps})", net.SetFrameRate(fps));
net.GetStreamFormat(out PeltaLor.StreamFormat[] streamFormats);
Show($"PeltaLor.SetStreamFormat({streamFormats[0]})", net.SetStreamFormat(streamFormats[0]));
Show($"PeltaLor.SetCameraSettings({ips[0]})", net.SetCameraSettings(ips[0]));
Show("PeltaLor.Login", net.Login());
Show("PeltaLor.Open", net.Open());
Show("PeltaLor.ReadFrame", net.ReadFrame(out int[] frame));
net.GetResolution(out width, out height);
// If frame is null, frame?.Length yields null and the count prints empty.
Show("PeltaLor frame", $"{width}*{height}, {frame?.Length} pixels");
Show("PeltaLor.Close", net.Close());
PeltaLor.PeltaLor.DestroyNet();

// Prints the result's ToString after the call name; a null result leaves the text after the colon
// blank.
static void Show(string call, object result) => Console.WriteLine($"{call}: {result}");
