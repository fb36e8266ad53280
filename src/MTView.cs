/*
 * Root view of the app, exposing the audio, UI and game child views, each looked up by name on
 * every access.
 */
using UnityEngine;

public class MTView : thelab.mvc.View<MagiTech>
{
    public thelab.mvc.AudioView audio {
        get { return Assert<thelab.mvc.AudioView>("audio", false); }
    }

    public UIView ui {
        get { return Assert<UIView>("ui", false); }
    }

    public GameView game {
        get { return Assert<GameView>("game", false); }
    }
}
