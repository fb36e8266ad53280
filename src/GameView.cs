/*
 * Groups the game-side child views. Each property looks its child up by name through Assert every
 * time it is read.
 */
using UnityEngine;

public class GameView : thelab.mvc.View<MagiTech>
{
    public GameCamera camera {
        get { return Assert<GameCamera>("camera", false); }
    }

    public InputView input {
        get { return Assert<InputView>("input", false); }
    }

    public VillageControlView villageCtrlView {
        // The village control view is registered under the name "controller", not under a name
        // that matches the property.
        get { return Assert<VillageControlView>("controller", false); }
    }

    public GameSingletonView singletonView {
        get { return Assert<GameSingletonView>("singleton", false); }
    }
}
