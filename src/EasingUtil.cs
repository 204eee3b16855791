public class EasingUtil
{
}
