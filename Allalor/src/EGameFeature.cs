/// <summary>
/// Game features unlocked by milestones, tutorials or by default (EGameFeatureMap).
/// </summary>
public enum EGameFeature
{
    Agency,
    BackButton,
    CommandCenter,
    Factory,
    Grid,
    GridProduction,
    Hangar,
    MainMenu,
    Notifications,
    Shop,
    SpaceMap,
    SpaceMapReset,
}
