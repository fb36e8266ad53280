/*
 * Builds the village game controller for single or multiplayer play. Both get the same game model,
 * game view and village model; the multiplayer one also gets the server controller and the asset
 * database.
 */
using UnityEngine;
using BestHTTP.SocketIO;

public class VillageControlView : thelab.mvc.View<MagiTech>
{
    public VillageCtrlInterface GetVillageControl(bool isMultiMode)
    {
        var m = app.model.game.village.game;
        var v = app.view.ui.village.game;
        var vm = app.model.game.village;
       
        if (isMultiMode)
        { 
            return new VillageMultiCtrl(m, v, vm, app.controller.game.server, app.model.game.database);
        }
        else
        {
            return new VillageSingleCtrl(m, v, vm);
        }
    }
}
