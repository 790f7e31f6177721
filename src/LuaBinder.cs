/*
 * Each Register lands in whichever module the surrounding BeginModule and EndModule calls leave
 * open, so call order alone decides where a wrap sits.
 */
using LuaInterface;

/// <summary>
/// Registers every wrap in its namespace's module.
/// </summary>
public static class LuaBinder {
    public static void Bind(LuaState L) {
        L.BeginModule(null);
        L.BeginModule("DS");
        L.BeginModule("Unity");
        DS_Unity_LuaNetClientWrap.Register(L);
        DS_Unity_ResourcesManagerWrap.Register(L);
        L.EndModule();
        // Closes Unity, then DS, so Game and FairyGUI sit beside DS rather than inside it.
        L.EndModule();
        L.BeginModule("Game");
        Game_UtilsWrap.Register(L);
        L.EndModule();
        L.BeginModule("FairyGUI");
        FairyGUI_GearBaseWrap.Register(L);
        FairyGUI_GearColorWrap.Register(L);
        FairyGUI_GearDisplayWrap.Register(L);
        FairyGUI_GearLookWrap.Register(L);
        FairyGUI_GearSizeWrap.Register(L);
        FairyGUI_GearTextWrap.Register(L);
        L.EndModule();
        L.EndModule();
    }
}
