/*
 * Device families numbered 0 to 9; None is 0 and therefore the default value.
 */
namespace quaravan.ToolBox.Misc
{
    public enum DeviceType
    {
        None = 0,
        Ebx = 1,
        Eb3 = 2,
        Esf = 3,
        Hp = 4,
        EbCloud = 5,
        SOLVIMEXGENERIC = 6,
        MINOLTA1 = 7,
        MINOLTA2 = 8,
        EFI = 9,
    }
}
