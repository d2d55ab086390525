/*
 * Screen kinds with fixed explicit values 1, 2 and 41, which are not sequential.
 */
namespace BravaTro
{
    public enum DisplayType
    {
        NetworkConfig = 1,
        StartScreen = 2,
        WorkScreen = 41
    }
}
