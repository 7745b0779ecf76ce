/// <summary>
/// Carousel sort orders. Each kind has an ascending value and its "Descendant" twin, which the
/// sorters swap between when the same filter is picked again.
/// </summary>
public enum ESortType
{
    None,
    Name,
    NameDescendant,
    Power,
    PowerDescendant,
    Skill,
    SkillDescendant,
    Race,
    RaceDescendant,
    Rarity,
    RarityDescendant,
    Crew,
    CrewDescendant,
    Energy,
    EnergyDescendant,
    TotalHealth,
    TotalHealthDescendant,
    Type,
    TypeDescendant
}
