<%@ Application Inherits="sk.dordelix.coonda.Application.Global" %>
