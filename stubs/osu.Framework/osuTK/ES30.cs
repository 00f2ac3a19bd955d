// Stand-in for the osu! framework (osuTK): the OpenGL ES 3.0 enums the ruleset names (nothing is sent to a GPU).
namespace osuTK.Graphics.ES30
{
    public enum VertexAttribPointerType
    {
        Byte = 5120,
        UnsignedByte = 5121,
        Short = 5122,
        UnsignedShort = 5123,
        Int = 5124,
        UnsignedInt = 5125,
        Float = 5126,
        HalfFloat = 5131,
    }
}
