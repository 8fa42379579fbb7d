/// <summary>A part of an airship; its group lists every part carried by the same body.</summary>
public interface IAirshipPart
{
    AirshipGroup AirshipGroup { get; }
}
