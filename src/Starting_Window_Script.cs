/*
 * Echoes a slider's value into a population size label, and on a button click hides the starting
 * canvas and enables the problem setup canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class Starting_Window_Script : MonoBehaviour {

	public Text population_size_text;
	public Slider population_size_slider;
	public Canvas starting_window_canvas;
	public Button starting_window_button;
	public Canvas problem_setup_window;

	// Use this for initialization
	void Start () {

		population_size_slider.onValueChanged.AddListener((val) => {
			ValueChangeAction();
		});

		starting_window_button.onClick.AddListener(() => {
			starting_window_button_Clicked_Action();
		});

		// This fixed text stays until the slider first raises onValueChanged, whatever value the
		// slider starts at.
		this.population_size_text.text = "Population size: 50";

	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void ValueChangeAction(){
		this.population_size_text.text = "Population size: " + population_size_slider.value;
	}

	public void starting_window_button_Clicked_Action(){
		this.starting_window_canvas.enabled = false;
		this.problem_setup_window.enabled = true;
	}
}
