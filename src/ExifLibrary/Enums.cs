namespace ExifLibrary
{
	/// <summary>
	/// Defines the possible values for the Compression tag.
	/// </summary>
	public enum Compression : ushort
	{
		/// <summary>
		/// Each value is the numeric code stored in the tag, so renumbering breaks reading and
		/// writing existing files.
		/// </summary>
		Uncompressed = 1,
		JPEGCompression = 6
	}

	/// <summary>
	/// Defines the possible values for the PhotometricInterpretation tag.
	/// </summary>
	public enum PhotometricInterpretation : ushort
	{
		/// <summary>
		/// Codes are sparse, 2 and 6 only; any other stored code casts to an unnamed value rather
		/// than failing.
		/// </summary>
		RGB = 2,
		YCbCr = 6
	}

	/// <summary>
	/// Defines the possible values for the PlanarConfiguration tag.
	/// </summary>
	public enum PlanarConfiguration : ushort
	{
		ChunkyFormat = 1,
		PlanarFormat = 2
	}

	/// <summary>
	/// Defines the possible values for the YCbCrPositioning tag.
	/// </summary>
	public enum YCbCrPositioning : ushort
	{
		Centered = 1,
		CoSited = 2
	}

	/// <summary>
	/// Defines the type of the values in the FileSource tag.
	/// </summary>
	public enum FileSource : byte
	{
		/// <summary>
		/// Byte-backed to match the one-byte tag field; only 3 is named.
		/// </summary>
		DSC = 3
	}

	/// <summary>
	/// Defines the type of the values in the SceneType tag.
	/// </summary>
	public enum SceneType : byte
	{
		DirectlyPhotographedImage = 1
	}

	/// <summary>
	/// Defines the possible values for the ResolutionUnit tag.
	/// </summary>
	public enum ResolutionUnit : ushort
	{
		Inches = 2,
		Centimeters = 3
	}

	/// <summary>
	/// Defines the possible values for the Sharpness tag.
	/// </summary>
	public enum Sharpness : ushort
	{
		/// <summary>
		/// Zero is Normal, so a default-initialised value reads as Normal.
		/// </summary>
		Normal = 0,
		Soft = 1,
		Hard = 2
	}

	/// <summary>
	/// Defines the possible values for the Saturation tag.
	/// </summary>
	public enum Saturation : ushort
	{
		Normal = 0,
		Low = 1,
		High = 2
	}

	/// <summary>
	/// Defines the possible values for the Contrast tag.
	/// </summary>
	public enum Contrast : ushort
	{
		Normal = 0,
		Soft = 1,
		Hard = 2
	}

	/// <summary>
	/// Defines the possible values for the SubjectDistanceRange tag.
	/// </summary>
	public enum SubjectDistanceRange : ushort
	{
		/// <summary>
		/// Unknown is 0, the value an unset field holds.
		/// </summary>
		Unknown = 0,
		Macro = 1,
		CloseView = 2,
		DistantView = 3
	}

	/// <summary>
	/// Defines the possible values for the SceneCaptureType tag.
	/// </summary>
	public enum SceneCaptureType : ushort
	{
		Standard = 0,
		Landscape = 1,
		Portrait = 2,
		NightScene = 3
	}

	/// <summary>
	/// Defines the possible values for the GainControl tag.
	/// </summary>
	public enum GainControl : ushort
	{
		/// <summary>
		/// None is 0, so an unset value reads as no gain control.
		/// </summary>
		None = 0,
		LowGainUp = 1,
		HighGainUp = 2,
		LowGainDown = 3,
		HighGainDown = 4
	}

	/// <summary>
	/// Defines the possible values for the CustomRendered tag.
	/// </summary>
	public enum CustomRendered : ushort
	{
		NormalProcess = 0,
		CustomProcess = 1
	}

	/// <summary>
	/// Defines the possible values for the ExposureMode tag.
	/// </summary>
	public enum ExposureMode : ushort
	{
		Auto = 0,
		Manual = 1,
		AutoBracket = 2
	}

	/// <summary>
	/// Defines the possible values for the WhiteBalance tag.
	/// </summary>
	public enum WhiteBalance : ushort
	{
		Auto = 0,
		Manual = 1
	}
	
	/// <summary>
	/// Defines the possible values for the GPSLatitudeRef, SpeedRef, TrackRef, GPSDestLatitudeRef, GPSDestDistanceRef tags.
	/// </summary>
	public enum GPSDirectionRef : byte
	{
		/// <summary>
		/// Each member stores the ASCII code of its letter, e.g. 'T' is 84, as the tag holds a
		/// one-character string.
		/// </summary>
		TrueDirection = (byte)'T',
		MagneticDirection = (byte)'M'
	}

	/// <summary>
	/// Defines the possible values for the GPSLatitudeRef, GPSDestLatitudeRef tags.
	/// </summary>
	public enum GPSLatitudeRef : byte
	{
		/// <summary>
		/// 'N' is 78 and 'S' is 83, each stored as a single byte.
		/// </summary>
		North = (byte)'N',
		South = (byte)'S'
	}

	/// <summary>
	/// Defines the possible values for the GPSLongitudeRef, GPSDestLongitudeRef tags.
	/// </summary>
	public enum GPSLongitudeRef : byte
	{
		West = (byte)'W',
		East = (byte)'E'
	}

	/// <summary>
	/// Defines the possible values for the GPSAltitudeRef tag.
	/// </summary>
	public enum GPSAltitudeRef : byte
	{
		/// <summary>
		/// Above sea level
		/// </summary>
		AboveSeaLevel = 0,
		/// <summary>
		/// Below sea level
		/// </summary>
		BelowSeaLevel = 1
	}

	/// <summary>
	/// Defines the possible values for the GPSSpeedRef tag.
	/// </summary>
	public enum GPSSpeedRef : byte
	{
		/// <summary>
		/// Knots uses 'N', not 'K', because 'K' is already kilometers per hour.
		/// </summary>
		KilometersPerHour = (byte)'K',
		MilesPerHour = (byte)'M',
		Knots = (byte)'N'
	}

	/// <summary>
	/// Defines the possible values for the GPSDistanceRef tag.
	/// </summary>
	public enum GPSDistanceRef : byte
	{
		/// <summary>
		/// 'M' here means miles; in GPSDirectionRef the same byte means magnetic, so the enum type
		/// decides the meaning.
		/// </summary>
		Kilometers = (byte)'K',
		Miles = (byte)'M',
		Knots = (byte)'N'
	}
	
	/// <summary>
	/// Defines the possible values of the GPSStatus tag.
	/// </summary>
	public enum GPSStatus : byte {
		/// <summary>
		/// Measurement in progress
		/// </summary>
		MeasurementInProgress = (byte) 'A',
		/// <summary>
		/// Measurement Interoperability
		/// </summary>
		MeasurementInteroperability = (byte) 'V'
	}
	
	/// <summary>
	/// Defines the possible values of the GPSMeasureMode tag.
	/// </summary>
	public enum GPSMeasureMode : byte {
		/// <summary>
		/// 2-dimensional measurement
		/// </summary>
		TwoDimensional = (byte) '2',
		/// <summary>
		/// 3-dimensional measurement
		/// </summary>
		ThreeDimensional = (byte) '3'
	}

	/// <summary>
	/// Defines the possible values for the ColorSpace tag.
	/// </summary>
	public enum ColorSpace : ushort
	{
		sRGB = 1,
		Uncalibrated = 0xffff
	}

	/// <summary>
	/// Defines the possible values for the GPSDifferential property.
	/// </summary>
	public enum GPSDifferential : ushort
	{
		MeasurementWithoutDifferentialCorrection = 0,
		DifferentialCorrectionApplied = 1
	}
}
