/* Stand-in for Windows' ole32.dll: SLcam calls CoInitializeEx and CoUninitialize, and there is no
 * COM here, so both do nothing and succeed. */
int CoInitializeEx(void *reserved, unsigned int coinit) { return 0; }

void CoUninitialize(void) {}
