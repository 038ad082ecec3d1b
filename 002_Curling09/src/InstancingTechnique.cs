/*
 * Lists the instancing techniques; VFetchInstancing is the only one defined.
 */
namespace Curling09
{
    public enum InstancingTechnique
    {
        VFetchInstancing
    }
}
