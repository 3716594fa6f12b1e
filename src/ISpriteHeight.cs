/// <summary>
/// Exposes a readable and writable float SpriteHeight property to callers of implementers.
/// </summary>
public interface ISpriteHeight
{
	float SpriteHeight { get; set; }
}
