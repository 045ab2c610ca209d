int xs_dummy;
