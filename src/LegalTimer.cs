/*
 * Shows a live years, months, days, hours, minutes and seconds countdown to a fixed date. When
 * elipses is set, it instead cycles "Immigrating" followed by one to three dots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LegalTimer : MonoBehaviour
{
	private TextMesh tm;
	private DateTime EventTime;
	private TimeSpan Duration;
	public bool elipses;
	
	void Start ()
	{
		this.tm = base.GetComponent<TextMesh>();
		EventTime = new DateTime(2030, 6, 16);
		Duration = new TimeSpan(5000, 0, 0, 0);
		
		if(this.elipses)
			StartCoroutine("Elipses");
	}
	
	void FixedUpdate ()
	{
		if(!this.elipses){
			// After the date has passed, the span is negative.
			Duration = EventTime.Subtract(DateTime.Now);	
			this.tm.text = MyToString(Duration);
		}
	}
	
	private IEnumerator Elipses(){
		var timeElapsed = 0f;
		string dots = ".";
		while(true){
			timeElapsed += Time.deltaTime;
			if(timeElapsed > 0.5f){
				dots += ".";
				timeElapsed = 0;
				
				// The dots grow every half second and wrap from three back to one.
				if(dots == "...."){ dots = "."; }
			}
			this.tm.text = "Immigrating" + dots;
			
			yield return null;
		}
	}
	
	public string MyToString(TimeSpan aTime)
	{
		int years = -1;
		int months = -1;
		int days = -1;
		
		// Stepping back whole days from the event gives the calendar years, months and days.
		TimeSpanToDate(EventTime.AddDays(-aTime.Days), EventTime, out years, out months, out days);
		
	    string minutes = aTime.Minutes.ToString();
	    string seconds = aTime.Seconds.ToString();
	    string hours = aTime.Hours.ToString();
	
	    string outerString = (years.ToString() + " Years, " + 
			months.ToString() + " Months, " + days.ToString() + " Days, " + "\n" + hours.ToString() + " Hours, " + 
			minutes.ToString() + " Minutes, " + seconds.ToString() + " Seconds").ToString();
	
	    return outerString;
	}
	
	public void TimeSpanToDate(DateTime d1, DateTime d2, out int years, out int months, out int days)
	{
	    // Swapping makes the argument order irrelevant.
	    if (d1 < d2)
	    {
	        var d = d2;
	        d2 = d1;
	        d1 = d;
	    }
	
	    months = 12 * (d1.Year - d2.Year) + (d1.Month - d2.Month);
	
	    // A day shortfall borrows a month. For example, from Jan 20 to Mar 5 gives months 2, then
	    // 1, and days 31 − 20 + 5 = 16.
	    if (d1.Day < d2.Day)
	    {
	        months--;
	        days = DateTime.DaysInMonth(d2.Year, d2.Month) - d2.Day + d1.Day;
	    }
	    else
	    {
	        days = d1.Day - d2.Day;
	    }
	
	    years = months / 12;
	    months = months - (years * 12);
	}
}
