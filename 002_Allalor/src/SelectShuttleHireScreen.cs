//-------------------------------------------------------------------------
public class SelectShuttleHireScreen : BaseScreen
{
}
