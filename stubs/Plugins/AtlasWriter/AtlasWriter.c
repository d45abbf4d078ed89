/* Stands in for the native AtlasWriter plug-in that gtGameManager asks which renderer the engine uses. Nothing
   renders here, so it answers the "null" device (kGfxRendererNull = 4), as a batch-mode engine has. */
int GetRenderingDevice(void)
{
	return 4;
}
