/*
 * Links one racer to one team; both sides are created eagerly, so neither starts as null.
 */
using PeldaNia.Domain.Models.EventRaceRacers;
using System.Text.Json.Serialization;

namespace PeldaNia.Domain.Models.Teams;

public class TeamRacerModel {
  public EventRaceRacersModel Racer { get; set; } = new EventRaceRacersModel();
  public TeamModel Team { get; set; } = new TeamModel();
}
