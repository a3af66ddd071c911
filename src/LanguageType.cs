/// <summary>
/// Values are implicit, with ZhS as 0, so inserting or reordering members shifts the number of
/// every language after that point.
/// </summary>
public enum LanguageType
{
    //Simplified chinese
    ZhS,
    //Traditional chinese
    ZhT,
    //English
    En,
    //Japanese
    Ja,
    //Korean
    Ko,
    //Spanish (Spain)
    EsEs,
    //Spanish (Latin America)
    EsLa,
    //French (France)
    Fr,
    //Russian
    Ru,
    //Portuguese (Portugal)
    PtPt,
    //Portuguese (Brazil)
    PtBr,
    //German
    De,
    //Vietnamese
    Vi,
    //Italian
    It,
    //Thai
    Th,
    //Polish
    pl,
    //Turkish
    Tr,
    //Dutch
    nl,
    //Arabic
    ar,
    //Indonesian
    id,
    //Cseh
    cs,
    //Hungarian
    hu,
    //Romanian
    ro,
    //Swedish
    sv,
    //Finnish
    fi,
    //Danish
    da,
    //Norwegian
    no,
    //Ukrainian
    uk,
    //Bulgarian
    bg,
    //Greek
    el,
    //Malay
    ms,
    //No known language; last, so no saved number shifts
    Unknow,
}
