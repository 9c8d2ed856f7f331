/*
 * Groups one add-on line with its racer, order, user, quantity, names and question answers. Every
 * reference is nullable except QuestionAnswers, which starts as an empty list.
 */
using PeldaNia.Domain.Models.Order;
using PeldaNia.Domain.Models.Racer;
using PeldaNia.Domain.Models.Questions;
using System.Collections.Generic;

namespace PeldaNia.Domain.Models.EventRaceRacers
{
    public class EventRaceRacerAddonModel
    {
        public RacerModel? Racer { get; set; }
        public OrderModel? Order { get; set; }
        public ERRUserModel? User { get; set; }
        public int Quantity { get; set; }
        public string? Name { get; set; }
        public string? Race { get; set; }
        public List<QuestionAnswerModel> QuestionAnswers { get; set; } = new List<QuestionAnswerModel>(); 
    }
}
