/*
 * Which way an end is played along the sheet: left to right or right to left.
 */
namespace Curling09.Data
{
    public enum EndDirection
    {
        LtoR,
        RtoL
    }
}
