/*
 * Game-level model that reaches its database, village, save and tutorial sub-models by name.
 * Assigning an equal state is ignored. A new state is logged and passed to the game controller and
 * to "game.state@change" before m_state is stored, so those handlers still read the old state.
 * Setting level pushes it to the HUD.
 */
using UnityEngine;
using SmartLocalization;
using thelab.mvc;

public class GameModel : Model<MagiTech> {
	public GameModel() {
	}

	public GameDatabaseModel database {
		get { return Assert<GameDatabaseModel>("database"); }
	}
	public VillageModel village {
		get { return Assert<VillageModel>("village"); }
	}
	public SaveModel save {
		get { return Assert<SaveModel>("save"); }
	}
	public TutorialModel tutorial {
		get { return Assert<TutorialModel>("tutorial"); }
	}
	[SerializeField]
	private GameState m_state;
	public GameState state {
		get {
			return m_state;
		}

		set {
			if (m_state == value) {
				return;
			}
			Log("ChangeState [" + value + "] last["+m_state+"]", 1);
			app.controller.game.OnStateChange(m_state, value);
			Notify("game.state@change", m_state, value);
			m_state = value;

		}
	}

	public void DelayState(float p_delay, GameState p_state) {
		state = p_state;
	}

	private int m_level;

	public int level {
		get { return m_level; }
		set {
			m_level = value;
			app.view.ui.hud.SetLevel(m_level);
		}
	}
}
