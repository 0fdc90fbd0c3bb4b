/*
 * Declares three map kinds, MP, AGV and AGVP, numbered 0, 1 and 2 implicitly.
 */
namespace Maler
{
	public enum MapType{ MP, AGV, AGVP }
}
