using osu.Game.Rulesets.Yoso.Beatmaps.Legacy;

namespace osu.Game.Rulesets.Yoso.Graphics.PostProcessing.AdofaiShaders;

// The filters the container makes without arguments. Each is one of the parameter families; a
// texture count of 1 loads "shaders/{Filter}-0" for the pass to sample.

/// <summary>
/// Tape noise and colour bleeding over a scanline texture.
/// </summary>
public class VHSShader() : IntensityTimeShader(AdofaiFilter.VHS, 1);

/// <summary>
/// LED cells sized from the resolution, masked by a cell texture.
/// </summary>
public class LedShader() : ResolutionIntensityShader(AdofaiFilter.LED, 1);

public class FisheyeShader() : IntensityShader(AdofaiFilter.Fisheye);

/// <summary>
/// A sketch look over a paper texture.
/// </summary>
public class DrawingShader() : ResolutionIntensityShader(AdofaiFilter.Drawing, 1);

public class WavesShader() : IntensityTimeShader(AdofaiFilter.Waves);

/// <summary>
/// Pixel size from the intensity and the resolution.
/// </summary>
public class PixelateShader() : ResolutionIntensityShader(AdofaiFilter.Pixelate);

/// <summary>
/// Falling drops from a drop texture.
/// </summary>
public class RainShader() : WeatherShader(AdofaiFilter.Rain, 1);

public class BlizzardShader() : WeatherShader(AdofaiFilter.Blizzard);

public class PixelSnowShader() : WeatherShader(AdofaiFilter.PixelSnow);

/// <summary>
/// Channel offsets in pixels, so it takes the resolution.
/// </summary>
public class AberrationShader() : ResolutionIntensityShader(AdofaiFilter.Aberration);

public class PosterizeShader() : IntensityShader(AdofaiFilter.Posterize);

public class HexagonShader() : ResolutionIntensityShader(AdofaiFilter.HexagonBlack);

public class BlurShader() : ResolutionIntensityShader(AdofaiFilter.Blur);

public class BlurFocusShader() : ResolutionIntensityShader(AdofaiFilter.BlurFocus);

public class SharpenShader() : ResolutionIntensityShader(AdofaiFilter.Sharpen);

public class ContrastShader() : IntensityShader(AdofaiFilter.Contrast);

/// <summary>
/// Drops running down the screen, refracting through a drop texture.
/// </summary>
public class WaterDropShader() : WeatherShader(AdofaiFilter.WaterDrop, 1);

public class LightWaterShader() : IntensityTimeShader(AdofaiFilter.LightWater);
